/*
 * Writes one context's query result for a batch to Azure blob storage. Columns go to a single
 * blob, and records are split into consecutively numbered sub-recordset blobs, both encoded with
 * the compression serializer and named by JalvaVanBlobPathFactory. After all records, a JSON
 * statistics blob records the batch, the context, the record total and the number of subsets. A
 * new container client is built from the configuration's endpoint on each call.
 */
using Azure.Storage.Blobs;
using Azure.Storage.Blobs.Specialized;
using Nortavik.PullConnect.Shared.JalvaVan.Models;
using Nortavik.Serialization.MessagePack;

using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

using Nortavik.PullConnect.Shared.JalvaVan;

namespace Nortavik.PullConnect.JalvaVan.WindowService.Services;

public class SqlViewUploader
{
    private readonly IMessagePackNativeCompressionSerializer _compressionSerializer;
    private readonly ILogger<SqlViewUploader> _logger;
    private readonly JsonSerializer _jsonSerializer;

    public SqlViewUploader(IMessagePackNativeCompressionSerializer compressionSerializer,
        ILogger<SqlViewUploader> logger, 
        JsonSerializer jsonSerializer)
    {
        _compressionSerializer = compressionSerializer;
        _logger = logger;
        _jsonSerializer = jsonSerializer;
    }

    public virtual Task UploadColumns(SqlViewColumns columns,
        string batchId,
        JalvaVanContextualConfiguration configuration,
        CancellationToken cancellationToken)
    {
        // A container client is created per call from the context's endpoint, so each context can
        // target its own container.
        var containerClient = new BlobContainerClient(configuration.Endpoint);
        var blobName = JalvaVanBlobPathFactory.GetColumnsPath(batchId, configuration.Context, _compressionSerializer.FileExtension);
        var blockBlobClient = containerClient.GetBlockBlobClient(blobName);
        
        // The returned task is not awaited here, so an upload failure surfaces to the caller's
        // await.
        return blockBlobClient.UploadUsing(_compressionSerializer, columns, cancellationToken);
    }

    public virtual async Task UploadRecords(IAsyncEnumerable<SqlViewRecord> records,
        string batchId,
        JalvaVanContextualConfiguration configuration,
        CancellationToken cancellationToken)
    {
        var containerClient = new BlobContainerClient(configuration.Endpoint);

        var statistics = new JalvaVanBatchStatistics()
        {
            BatchId = batchId,
            Context = configuration.Context
        };

        // Sub-recordset blobs are numbered from 0 with no gaps, in the order the partitions
        // arrive.
        var subRecordSetIndex = 0;

        _logger.LogInformation("Start uploading for batch {batchId} / context {Context}", batchId, configuration.Context);

        // MaxChangesBySubSet is passed as the partition size argument, and each partition becomes
        // one blob.
        var chunked = records.Partition(configuration.MaxChangesBySubSet, cancellationToken)
            .ConfigureAwait(false);
        await foreach (var partition in chunked)
        {
            // Each partition is loaded fully into memory before it is uploaded, so memory use
            // scales with the subset size.
            var subRecordset = await partition.ToListAsync(cancellationToken).ConfigureAwait(false);
            var subRecordSetPath = JalvaVanBlobPathFactory.GetSubRecordSetPath(batchId,
                configuration.Context,
                subRecordSetIndex, 
                _compressionSerializer.FileExtension);

            var blobClient = containerClient.GetBlockBlobClient(subRecordSetPath);
            await blobClient.UploadUsing(_compressionSerializer, subRecordset,cancellationToken).ConfigureAwait(false);
            
            _logger.LogDebug("uploaded sub-recordset (ix:{SubSetIndex}) with {SubRecordCount} records to '{BlobPath}'.", subRecordSetIndex, subRecordset.Count, subRecordSetPath);

            statistics.RecordCount += subRecordset.Count;
            statistics.SubSetCount++;
            // The index advances only after a successful upload. A failure throws out of the loop
            // and leaves no statistics blob.
            subRecordSetIndex++;
        }
        
        _logger.LogInformation("finished uploading batch {BatchId}, context {Context} for {RecordCount} records.", batchId, configuration.Context, statistics.RecordCount);

        // The statistics blob is written last and with the JSON serializer. With no records it is
        // still written, with both counts at 0.
        var statisticsPath = JalvaVanBlobPathFactory.GetBatchStatisticPath(batchId,
            configuration.Context);

        var statisticsBlobClient = containerClient.GetBlockBlobClient(statisticsPath);
        await statisticsBlobClient.UploadUsing(_jsonSerializer, statistics, cancellationToken).ConfigureAwait(false);
    }
}
