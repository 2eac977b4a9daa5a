/*
 * Runs one context's synchronization for a batch by reading its columns and records through the
 * repository and handing them to SqlViewUploader. Any exception is logged and captured in the
 * returned UploadState instead of being thrown, so one failing context does not stop the caller.
 */
using Nortavik.PullConnect.JalvaVan.WindowService.Models;
using Nortavik.PullConnect.Shared.JalvaVan.Models;

using Microsoft.Extensions.Logging;

namespace Nortavik.PullConnect.JalvaVan.WindowService.Services;

public class Synchronizer
{
    private readonly JalvaVanRepository _jalvaVanRepository;
    private readonly SqlViewUploader _sqlViewUploader;
    private readonly ILogger<Synchronizer> _logger;

    public Synchronizer(JalvaVanRepository jalvaVanRepository, SqlViewUploader sqlViewUploader, ILogger<Synchronizer> logger)
    {
        _jalvaVanRepository = jalvaVanRepository;
        _sqlViewUploader = sqlViewUploader;
        _logger = logger;
    }
    
    public async Task<UploadState> Synchronize(string batchId, JalvaVanContextualConfiguration configuration, CancellationToken cancellationToken)
    {
        var result = new UploadState()
        {
            Context = configuration.Context
        };

        try
        {
            var columns = await _jalvaVanRepository.GetColumns(configuration.Query, cancellationToken).ConfigureAwait(false);
            await _sqlViewUploader.UploadColumns(columns, batchId, configuration, cancellationToken).ConfigureAwait(false);

            // The timestamp is taken after the columns upload and before the records are read.
            result.SynchronizationTimestamp = DateTimeOffset.Now;
            var records = _jalvaVanRepository.GetRecords(configuration.Query, cancellationToken);
            await _sqlViewUploader.UploadRecords(records, batchId, configuration, cancellationToken).ConfigureAwait(false);
            
            // Cancellation that raises no exception still marks the state incomplete, leaving
            // ErrorMessage null.
            result.IsCompleted = !cancellationToken.IsCancellationRequested;
        }
        catch (Exception e)
        {
            _logger.LogError(e, "An error occurred while synchronizing batch {BatchId} for context {Context}.", batchId, configuration.Context);
            
            // Exception.ToString keeps the type, message, inner exceptions and stack trace in the
            // reported error.
            result.ErrorMessage = e.ToString();
            result.IsCompleted = false;
        }
        
        return result;
    }
}
