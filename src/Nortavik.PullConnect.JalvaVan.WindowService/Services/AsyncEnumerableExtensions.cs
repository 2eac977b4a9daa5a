/*
 * Splits an async sequence into consecutive batches of up to batchSize items, all read lazily from
 * one shared enumerator. Each batch must be read to its end before the outer sequence moves on, or
 * the outer MoveNextAsync skips ahead and items are lost or batches shift.
 */
using System.Runtime.CompilerServices;

namespace Nortavik.PullConnect.JalvaVan.WindowService.Services;

public static class AsyncEnumerableExtensions
{
    public static async IAsyncEnumerable<IAsyncEnumerable<T>> Partition<T>(this IAsyncEnumerable<T> source, int batchSize,
        [EnumeratorCancellation] CancellationToken cancellationToken = new CancellationToken())
    {
        await using var enumerator = source.GetAsyncEnumerator(cancellationToken);

        while (await enumerator.MoveNextAsync().ConfigureAwait(false))
        {
            // The outer MoveNextAsync has already loaded the batch's first item, so only batchSize
            // - 1 more are needed: with batchSize 3 the batch yields Current and then at most 2
            // further items.
            yield return YieldPartElements(enumerator, batchSize - 1, cancellationToken);
        }
    }

    private static async IAsyncEnumerable<T> YieldPartElements<T>(IAsyncEnumerator<T> source, int remainingCount,
        [EnumeratorCancellation] CancellationToken cancellationToken)
    {
        yield return source.Current;

        // The count is checked before MoveNextAsync so the enumerator does not step past the
        // batch's last item, which would drop the next batch's first item.
        for (var i = 0; i < remainingCount && await source.MoveNextAsync().ConfigureAwait(false); i++)
        {
            yield return source.Current;
        }
    }
}
