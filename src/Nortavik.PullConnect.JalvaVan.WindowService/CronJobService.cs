/*
 * Runs a hosted background loop that switches between two cron schedules: a fixed poll schedule
 * from settings, and a synchronization schedule fetched from the remote PullConnectClient. On
 * startup it first checks that the SQL connection can open. The loop then picks whichever schedule
 * fires next and sleeps until that time. A poll re-fetches the synchronization schedule, and a
 * synchronization runs one upload pass. Each remote operation creates its own DI scope and a fresh
 * correlation id, so scoped services such as the SQL connection are never shared between
 * operations.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Nortavik.PullConnect.JalvaVan.WindowService.Models;
using Nortavik.PullConnect.JalvaVan.WindowService.Services;
using Nortavik.PullConnect.Shared.JalvaVan.Models;
using Nortavik.PullConnect.Shared.Models;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using NCrontab;

namespace Nortavik.PullConnect.JalvaVan.WindowService
{
    public class CronJobService : BackgroundService
    {
        private readonly ILogger<CronJobService> _logger;
        private readonly IServiceProvider _serviceProvider;
        private readonly PullConnectSettings _pullConnectSettings;

        /// <summary>
        /// Built once from settings in SetPollScheduler; ExecuteAsync must set it before
        /// GetNextScheduledAction dereferences it.
        /// </summary>
        private CrontabSchedule _pollScheduler;
        /// <summary>
        /// Null until a schedule is fetched, and reset to null together with
        /// _synchronizationSchedule when the remote finds none; while either is null, only poll
        /// actions are scheduled.
        /// </summary>
        private CrontabSchedule _synchronizationScheduler;
        private ScheduleResponse? _synchronizationSchedule;

        public CronJobService(ILogger<CronJobService> logger, IOptions<PullConnectSettings> pullConnectSettingsOptions, IServiceProvider serviceProvider)
        {
            this._logger = logger;
            this._serviceProvider = serviceProvider;
            this._pullConnectSettings = pullConnectSettingsOptions.Value;
        }

        public override async Task StartAsync(CancellationToken cancellationToken)
        {
            // An exception from opening the connection propagates out of StartAsync, so the host
            // fails to start instead of entering the loop with an unreachable database.
            await ValidateSqlConnection(cancellationToken);

            await base.StartAsync(cancellationToken);
        }

        private async Task ValidateSqlConnection(CancellationToken cancellationToken)
        {
            // Disposing the scope disposes the resolved connection, so the open here only checks
            // connectivity.
            using var scope = _serviceProvider.CreateScope();

            var connection = scope.ServiceProvider.GetRequiredService<SqlConnection>();

            await connection.OpenAsync(cancellationToken);
        }

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            // The synchronization schedule is fetched once before the loop so it can fire without
            // waiting for the first poll.
            SetPollScheduler();
            await SetSynchronizationScheduler(stoppingToken);

            if (_pullConnectSettings.SynchronizeOnStartup)
                await Synchronize(stoppingToken);

            // When the computed delay is not positive, nothing runs and the next action is
            // recomputed at once from a fresh time.
            while (!stoppingToken.IsCancellationRequested)
            {
                // DateTime.Now has Local kind, which passes GetNextScheduledAction's rejection of
                // Unspecified times.
                var now = DateTime.Now;
                var next = GetNextScheduledAction(now);
                var nextLocalTimestamp = next.TimeStamp.ToLocalTime();

                _logger.LogDebug("Next action is for [{Action}] at [{Timestamp:O}]", next.Action, nextLocalTimestamp);

                var delayUntilNext = nextLocalTimestamp - now.ToLocalTime();
                if (delayUntilNext.TotalMilliseconds > 0)
                {
                    await Task.Delay(delayUntilNext, stoppingToken);

                    if (!stoppingToken.IsCancellationRequested)
                    {
                        switch (next.Action)
                        {
                            case SchedulableAction.Poll:                    
                                // A poll only refreshes the synchronization schedule; the next
                                // iteration uses the refreshed value.
                                await SetSynchronizationScheduler(stoppingToken);
                                break;

                            case SchedulableAction.Synchronize:
                                await Synchronize(stoppingToken);
                                break;

                            default:
                                // Reached only for Unknown, the enum's default value.
                                throw new InvalidOperationException();
                        }
                    }
                }
            }
        }

        private void SetPollScheduler()
        {
            _logger.LogInformation("Poll Nortavik endpoint with interval using CRON '{PollSchedule}' ",
                _pullConnectSettings.PollScheduleExpression);

            _pollScheduler = ConvertToCrontabSchedule(_pullConnectSettings.PollScheduleExpression);
        }

        /// <summary>
        /// The previous scheduler and schedule stay in effect on any failure, including a network
        /// error or a cron expression that fails to parse, because the exception is caught before
        /// either field is reassigned.
        /// </summary>
        private async Task SetSynchronizationScheduler(CancellationToken cancellationToken)
        {
            string correlationId = CreateCorrelationId();

            try
            {
                using var scope = _serviceProvider.CreateScope();

                var pullConnectClient = scope.ServiceProvider.GetRequiredService<PullConnectClient>();

                var schedule =
                    await pullConnectClient.TryGetSchedule(correlationId, cancellationToken);

                // A not-found result clears both fields, so synchronization stops until a later
                // poll returns a schedule.
                if (schedule == null)
                {
                    _logger.LogWarning("Polling for synchronization scheduler returned not-found.");
                    _synchronizationScheduler = null;
                    _synchronizationSchedule = null;
                }
                else if (schedule != _synchronizationSchedule)
                {
                    _logger.LogInformation(
                        "Update synchronization scheduler with '{CronExpression}' (Based on local time: {OnLocalTime}",
                        schedule.CronExpression,
                        schedule.ScheduleOnLocalTime);

                    _synchronizationScheduler = ConvertToCrontabSchedule(schedule.CronExpression);
                    _synchronizationSchedule = schedule;
                }
                else
                {
                    _logger.LogInformation(
                        "Polled synchronization schedule unchanged : '{CronExpression}'/ {OnLocalTime} ",
                        _synchronizationSchedule.CronExpression,
                        _synchronizationSchedule.ScheduleOnLocalTime);
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex,
                    "An error occurred while refreshing the Synchronization schedule from Nortavik service (correlation :{CorrelationId}). Continue scheduling with {Scheduler}. ",
                    correlationId,
                    _synchronizationScheduler);
            }
        }

        private ScheduledAction GetNextScheduledAction(DateTime baseTime)
        {
            if (baseTime.Kind == DateTimeKind.Unspecified)
                throw new ArgumentException("Unknown Kind", nameof(baseTime));

            var nextPoll = _pollScheduler.GetNextOccurrence(baseTime.ToLocalTime());

            if (_synchronizationSchedule != null && _synchronizationScheduler != null)
            {
                // A schedule not flagged for local time is evaluated against UTC, so its cron
                // hours mean UTC hours; the result goes through ToLocalTime before it is compared.
                var synchronizationBaseTime = _synchronizationSchedule.ScheduleOnLocalTime
                    ? baseTime.ToLocalTime()
                    : baseTime.ToUniversalTime();
                
                var nextSync = _synchronizationScheduler.GetNextOccurrence(synchronizationBaseTime);

                if (nextSync.ToLocalTime() <= nextPoll)
                {
                    return new ScheduledAction { Action = SchedulableAction.Synchronize, TimeStamp = nextSync };
                }
            }

            return new ScheduledAction { Action = SchedulableAction.Poll, TimeStamp = nextPoll };
        }

        /// <summary>
        /// Runs the batch's configurations one after another, collecting one UploadState each, then
        /// reports all states in a single SetComplete call. A missing configuration returns without
        /// reporting. Any exception stops the remaining configurations and skips SetComplete; it is
        /// only logged, so the scheduling loop continues.
        /// </summary>
        public async Task Synchronize(CancellationToken cancellationToken)
        {
            string correlationId = CreateCorrelationId();
            _logger.LogInformation(
                "Start synchronizing by requesting configuration (correlationId: '{CorrelationId}'). ",
                correlationId);

            try
            {
                using var scope = _serviceProvider.CreateScope();

                var pullConnectClient = scope.ServiceProvider.GetRequiredService<PullConnectClient>();
                var synchronizer = scope.ServiceProvider.GetRequiredService<Synchronizer>();

                var uploadConfiguration =
                    await pullConnectClient.TryGetUploadConfiguration(correlationId, cancellationToken);

                if (uploadConfiguration == null)
                {
                    _logger.LogWarning(
                        "The upload configuration required for synchronization was not found when requested.");
                    return;
                }

                // The same batch id is passed to every configuration and to SetComplete.
                var batchId = uploadConfiguration.BatchId;

                _logger.LogInformation("Required upload configuration for batch '{BatchId}'. ", batchId);

                var states = new List<UploadState>();

                foreach (var config in uploadConfiguration.Configurations)
                {
                    var state = await synchronizer.Synchronize(batchId, config, cancellationToken)
                        .ConfigureAwait(false);

                    states.Add(state);
                }

                await pullConnectClient.SetComplete(batchId, states, correlationId, cancellationToken)
                    .ConfigureAwait(false);

            }
            catch (Exception ex)
            {
                _logger.LogError(ex,
                    "An error occurred during Synchronization with correlation Id '{CorrelationId}'. ", correlationId);
            }
        }


        /// <summary>
        /// Unknown = 0 is the value an unset Action holds.
        /// </summary>
        private enum SchedulableAction
        {
            Unknown = 0,
            Poll = 1,
            Synchronize = 2,
        }

        private static CrontabSchedule ConvertToCrontabSchedule(string expression)
        {
            var fieldCount = expression.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Length;

            var options = new CrontabSchedule.ParseOptions {IncludingSeconds = fieldCount > 5};

            return CrontabSchedule.Parse(expression, options);
        }

        private static string CreateCorrelationId()
        {
            // The "D" format gives 32 hex digits in hyphen-separated groups.
            return Guid.NewGuid().ToString("D");
        }

        /// <summary>
        /// Pairs the chosen action with its due time; the time's kind follows the base time passed
        /// to the crontab schedule that produced it.
        /// </summary>
        private class ScheduledAction
        {
            public SchedulableAction Action { get; init; }
            public DateTime TimeStamp { get; init; }
        }
    }
}
