using System.Collections.Generic;
using System.Data.Common;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Nortavik.PullConnect.Shared.JalvaVan.Models;
using Microsoft.Data.SqlClient;

namespace Nortavik.PullConnect.JalvaVan.WindowService.Services;

/// <summary>
/// Runs caller-supplied SQL text against one shared connection, either reading only the result's
/// column layout or streaming its rows.
/// </summary>
public class JalvaVanRepository
{
    /// <summary>
    /// Opened on first use by CreateCommand and left open afterwards, so later commands reuse it.
    /// </summary>
    private readonly SqlConnection _connection;

    public JalvaVanRepository(SqlConnection connection)
    {
        _connection = connection;
    }

    public async Task<SqlViewColumns> GetColumns(string query, CancellationToken cancellationToken)
    {
        await using var command = await CreateCommand(cancellationToken);
        command.CommandText = query;
        // SchemaOnly returns column names and CLR types without reading any rows.
        await using var reader = await command.ExecuteReaderAsync(System.Data.CommandBehavior.SchemaOnly, cancellationToken).ConfigureAwait(false);

        var columns = new SqlViewColumns(reader.FieldCount);
        for (var i = 0; i < reader.FieldCount; i++)
        {
            var column = new SqlViewColumn
            {
                Index = i,
                Name = reader.GetName(i),
                Type = reader.GetFieldType(i)
            };
            columns.Add(column);
        }

        return columns;
    }

    /// <summary>
    /// Rows are yielded one at a time, and the command and reader are disposed when enumeration
    /// finishes or the caller stops early.
    /// </summary>
    public async IAsyncEnumerable<SqlViewRecord> GetRecords(string query, [EnumeratorCancellation] CancellationToken cancellationToken)
    {
        await using var command = await CreateCommand(cancellationToken);
        command.CommandText = query;
        await using var reader = await command.ExecuteReaderAsync(cancellationToken).ConfigureAwait(false);

        // The token is checked before each read, so cancellation between rows ends the sequence
        // without another read.
        while (!cancellationToken.IsCancellationRequested && await reader.ReadAsync(cancellationToken).ConfigureAwait(false))
        {
            if (cancellationToken.IsCancellationRequested)
            {
                yield break;
            }

            // A new array for each row means no array is shared between yielded records.
            var values = new object[reader.FieldCount];
            reader.GetValues(values);

            yield return new SqlViewRecord(values);
        }
    }

    private async Task<SqlCommand> CreateCommand(CancellationToken cancellationToken)
    {
        // Only a Closed connection is opened; any other state is used as is.
        if (_connection.State == System.Data.ConnectionState.Closed)
        {
            await _connection.OpenAsync(cancellationToken).ConfigureAwait(false);
        }

        return _connection.CreateCommand();
    }
}
