using System.Net;
using Nortavik.PullConnect.JalvaVan.WindowService.Services;

namespace Nortavik.PullConnect.JalvaVan.WindowService.Tests;

public class RuleTests
{
	[Theory]
	[InlineData(8, 4, new[] { 4, 4 })]
	[InlineData(10, 4, new[] { 4, 4, 2 })]
	[InlineData(0, 4, new int[0])]
	public async Task PartitionSplitsIntoBatchesOfAtMostTheSize(int count, int batchSize, int[] expected)
	{
		var sizes = new List<int>();
		var items = new List<int>();
		// Batches come in order and only the last is shorter: 10 by 4 gives 4, 4, 2. An empty
		// source gives no batch.
		await foreach (var partition in Enumerable.Range(0, count).ToAsyncEnumerable().Partition(batchSize))
		{
			var part = await partition.ToListAsync();
			sizes.Add(part.Count);
			items.AddRange(part);
		}

		Assert.Equal(expected, sizes);
		Assert.Equal(Enumerable.Range(0, count), items);
	}

	/// <summary>
	/// Timeouts and connect failures are retried, also when wrapped in an AggregateException or as
	/// an inner exception. Protocol and trust failures, other exceptions and null are not.
	/// </summary>
	public static TheoryData<Exception, bool> Exceptions => new()
	{
		{ new TimeoutException(), true },
		{ null, false },
		{ new AggregateException(new TimeoutException()), true },
		{ new WebException("connect", WebExceptionStatus.ConnectFailure), true },
		{ new HttpRequestException("outer", new WebException("timeout", WebExceptionStatus.Timeout)), true },
		{ new WebException("protocol", WebExceptionStatus.ProtocolError), false },
		{ new WebException("trust", WebExceptionStatus.TrustFailure), false },
		{ new InvalidOperationException(), false }
	};

	[Theory]
	[MemberData(nameof(Exceptions))]
	public void RetryForRetriesTransientExceptionsOnly(Exception exception, bool expected)
	{
		Assert.Equal(expected, new HttpRetryStrategy().RetryFor(exception));
	}

	/// <summary>
	/// 503 and 429 are retried, 404 is not.
	/// </summary>
	[Theory]
	[InlineData(HttpStatusCode.ServiceUnavailable, true)]
	[InlineData(HttpStatusCode.TooManyRequests, true)]
	[InlineData(HttpStatusCode.NotFound, false)]
	public void RetryForRetriesTransientStatusCodesOnly(HttpStatusCode status, bool expected)
	{
		Assert.Equal(expected, new HttpRetryStrategy().RetryFor(status));
	}
}
