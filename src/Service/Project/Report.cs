/*
 * Gets an X or Z report from the HTTP sender and prints its receipt text on the host's report
 * printer. PrintX and PrintZ only wrap Proceed with start and finish logging.
 */
namespace Resto.Front.Api.DalneNex.Service.Project;

internal sealed class Report : IReport
{
    public Report(IPluginContextWrapper pluginContext, IHttpSender httpSender, IPrinter printer)
    {
        _pluginContextWrapper = pluginContext;
        _httpSender = httpSender;
        _log = pluginContext.Log;
        _printer = printer;
    }

    public void PrintX()
    {
        _log.StartMethod();
        Proceed(SendType.XReport);
        _log.FinishMethod();
    }

    public void PrintZ()
    {
        _log.StartMethod();
        Proceed(SendType.SendZ);
        _log.FinishMethod();
    }
    
    private void Proceed(SendType sendType)
    {
        // Rejects any other SendType, so only these two report requests reach the sender.
        if (!(sendType is SendType.SendZ or SendType.XReport))
        {
            _log.DebugError($"Incorrect document type selected. {sendType}");
            throw new InvalidOperationException($"Incorrect document type selected. {sendType}");
        }

        // No payload is sent. Result blocks the calling thread until the reply arrives, and a
        // faulted task is raised as an AggregateException.
        var response = _httpSender.SendAsync<ReportResponse, string>(null, sendType).Result;
        if (!response.IsSuccessful)
        {
            // A failed reply is logged and thrown; nothing is printed, so the host does not
            // record the report as done.
            _log.DebugError($"Error print report", response);
            throw new Resto.Front.Api.Exceptions.PaymentActionFailedException(response.ErrorMessage);
        }

        // The printer is looked up on every call, and only after a successful reply.
        var printer = _pluginContextWrapper.Operation.GetReportPrinter();
        _printer.Print(response.ReceiptTxt, printer);
    }
    
    private readonly IPluginContextWrapper _pluginContextWrapper;
    private readonly IHttpSender _httpSender;
    private readonly ILog _log;
    private readonly IPrinter _printer;
}
