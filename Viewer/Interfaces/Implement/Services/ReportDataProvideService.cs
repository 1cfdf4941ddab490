/*
 * Fills report data sets: each call clones the caller's schema into a fresh DataSet with
 * ReadSchema, then has ReportDataRepository load rows into that clone. The multi-source overloads
 * query only requested names that match a schema table, one table per parallel iteration. The
 * single-source overloads instead pass a script and the whole DataSet to one repository query.
 * Every method reads ReportDataRepository, so it must be set before any call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ZalviMex.Models;
using ZalviMex.Models.Reports;
using ZalviMex.Viewer.Interfaces.Repositories;
using ZalviMex.Viewer.Interfaces.Services;
using Common.Logging;

namespace ZalviMex.Viewer.Interfaces.Implement.Services
{
    public class ReportDataProvideService : IReportDataProvideService
    {
        public IReportDataRepository ReportDataRepository { get; set; }

        public Task<DataSet> GetReportDataAsync(IEnumerable<string> dataSourceNames, string filterId,
            IEnumerable<DataParameter> parameters, DataSet schema, CancellationToken cancellationToken)
        {
            //获取数据集分组
            var result = ReadSchema(schema);

            // Intersect keeps only requested names that are tables of the schema, each name once:
            // requesting A, B, A and X against tables A and B queries A and B, so the counter
            // below must reach 2.
            var enumerableTableNames = result.Tables.OfType<DataTable>().Select(r => r.TableName);

            //所有参与查询得数据集
            var validRequestTableNames =
                dataSourceNames.Intersect(enumerableTableNames);

            // The returned task is completed from inside the loop body, not by Parallel.ForEach
            // returning: by the last successful query, or by the first cancellation or failure,
            // since the TrySet calls ignore any later attempt.
            var tcs = new TaskCompletionSource<DataSet>();

            // With no matching table, the empty clone comes back as an already completed task.
            if (validRequestTableNames == null || validRequestTableNames.Count() == 0)
            {
                tcs.SetResult(result);
                return tcs.Task;
            }

            // completeCount is shared by all parallel iterations, so it is changed only under
            // _lock.
            object _lock = new object();
            int completeCount = 0;
            var options = new ParallelOptions() { CancellationToken = cancellationToken, TaskScheduler = TaskScheduler.Default };
            Parallel.ForEach(validRequestTableNames, options, async (tableName, state) =>
            {
                try
                {
                    await ReportDataRepository.QueryAsync(tableName, filterId,
                         parameters,
                         result.Tables[tableName]).ConfigureAwait(false);

                    //所有数据集都返回了
                    lock (_lock)
                    {
                        completeCount++;
                        // Count() enumerates the intersection again; the result is set only once
                        // every requested table has returned.
                        if (completeCount == validRequestTableNames.Count())
                        {
                            tcs.TrySetResult(result);
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                    // Cancellation or failure ends the task early and keeps further iterations
                    // from starting.
                    tcs.TrySetCanceled();
                    state.Stop();
                }
                catch (Exception e)
                {
                    tcs.TrySetException(e);
                    state.Stop();
                }
            });
            return tcs.Task;
        }

        /// <summary>
        /// Runs one script against one source, and the repository receives the whole cloned DataSet
        /// rather than a single table.
        /// </summary>
        public async Task<DataSet> GetReportDataAsync(string dataSourceName, string filterId, string script,
            IEnumerable<DataParameter> parameters, DataSet schema)
        {
            var dataSet = ReadSchema(schema);

            await ReportDataRepository.QueryAsync(dataSourceName, filterId, script, parameters,
                 dataSet).ConfigureAwait(false);

            return dataSet;
        }

        /// <summary>
        /// Blocking counterpart of the parallel overload: Parallel.ForEach returns only after every
        /// started query has finished or the loop was stopped.
        /// </summary>
        public DataSet GetReportDataSync(IEnumerable<string> dataSourceNames, string filterId, IEnumerable<DataParameter> parameters, DataSet schema)
        {
            //获取数据集分组
            var result = ReadSchema(schema);

            var enumerableTableNames = result.Tables.OfType<DataTable>().Select(r => r.TableName);

            //所有参与查询得数据集
            var validRequestTableNames =
                dataSourceNames.Intersect(enumerableTableNames);

            if (validRequestTableNames == null || validRequestTableNames.Count() == 0)
            {
                return result;
            }

            // Only the last failure or cancellation assigned here is rethrown; other failures of
            // parallel queries can overwrite it.
            Exception exception = null;
            // No token is passed, so this loop cannot be cancelled from outside.
            var options = new ParallelOptions() { CancellationToken = CancellationToken.None, TaskScheduler = TaskScheduler.Default };
            Parallel.ForEach(validRequestTableNames, options,  (tableName, state) =>
            {
                try
                {
                    ReportDataRepository.QuerySync(tableName, filterId,
                         parameters,
                         result.Tables[tableName]);
                }
                catch (OperationCanceledException e)
                {
                    exception = e;
                    state.Stop();
                }
                catch (Exception e)
                {
                    exception = e;
                    state.Stop();
                }
            });
            if(exception != null)
            {
                // Only the message is carried over; the original exception type and stack trace
                // are not.
                throw new Exception(exception.Message);
            }
            return result;
        }

        public DataSet GetReportDataSync(string dataSourceName, string filterId, string script, IEnumerable<DataParameter> parameters, DataSet schema)
        {
            var dataSet = ReadSchema(schema);
            ReportDataRepository.QuerySync(dataSourceName, filterId, script, parameters, dataSet);

            return dataSet;
        }

        /// <summary>
        /// Round-trips the XML schema through memory, copying tables, columns and relations but no
        /// rows, so the caller's schema DataSet is never filled by this class.
        /// </summary>
        private DataSet ReadSchema(DataSet schema)
        {
            var dataSet = new DataSet();
            using (var ms = new MemoryStream())
            {
                schema.WriteXmlSchema(ms);
                ms.Seek(0, SeekOrigin.Begin);
                dataSet.ReadXmlSchema(ms);
            }

            return dataSet;
        }
    }
}
