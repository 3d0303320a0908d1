using System;
using System.Runtime.Serialization;
using CmnDatabaseExt;
using CmnGeneral;

namespace PdbDataModel
{
  /// <summary>
  /// This structure represents communication about a long running operation on the server.
  /// It is transfered in both directions, and while transfered to client, will any current
  /// progress information to a client-provided callback.
  /// Added in protocol level 7
  /// </summary>
  [DataContract]
  public struct OperationProgress
  {
    /// <summary>
    /// A percent is expressed as CompletedOperations out of a TotalOperations of 100. With no
    /// percent, both stay null.
    /// </summary>
    public OperationProgress(string taskDescription = null, int? percentComplete = null, string subtaskDescription = null)
      : this()
    {
      TotalOperations = percentComplete != null ? (long?)100 : null;
      CompletedOperations = percentComplete != null ? (long?)percentComplete : null;
      TaskDescription = taskDescription;
      SubtaskDescription = subtaskDescription;
    }

    // We use 'nullable' because it will allow unrepresented values to be transmitted.
    [DataMember]
    public long? TotalOperations;

    [DataMember]
    public long? CompletedOperations;

    [DataMember]
    public string TaskDescription;

    [DataMember]
    public string SubtaskDescription;

    [DataMember]
    public string ErrorMsg;

    public bool IsComplete {
      get {
        // Finished only when TotalOperations is zero or negative. A null total, or one of 100 from
        // the constructor, never counts as complete.
        return TotalOperations.HasValue && TotalOperations.Value <= 0;
      }
    }
  }

  public static class OperationProgressExtensions
  {
    public static void HandleRetryError(this IProgress<OperationProgress> progressMarshaller, TaskExtensions.ErrorInfo info, log4net.ILog log)
    {
      // Every retry error is logged, even the ones not reported to the UI.
      DbExtensions.SqlException(log, info.Error);

      // For problems that retry multiple times, we only report progress to the UI after the first failure
      if (info.ConsecutiveErrors > 1) {
        progressMarshaller.Report(new OperationProgress(info.Message));
      }
    }
  }
}
