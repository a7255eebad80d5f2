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
        if (!(sendType is SendType.SendZ or SendType.XReport))
        {
            _log.DebugError($"Incorrect document type selected. {sendType}");
            throw new InvalidOperationException($"Incorrect document type selected. {sendType}");
        }

        string requestModel = null;
        
        // Reports carry no request body, so a null model is sent. The call blocks until the HTTP
        // reply arrives.
        var response = _httpSender.SendAsync<ReportResponse, string>(requestModel, sendType).Result;
        if (!response.IsSuccessful)
        {
            // A failed reply is only logged; nothing is printed and no exception reaches the
            // caller.
            _log.DebugError($"Error print report", response);
            return;
        }

        // The report goes to the terminal's report printer, not the cheque printer.
        var printer = _pluginContextWrapper.Operation.GetReportPrinter();
        _printer.Print(response.ReceiptTxt, printer);
    }
    
    private readonly IPluginContextWrapper _pluginContextWrapper;
    private readonly IHttpSender _httpSender;
    private readonly ILog _log;
    private readonly IPrinter _printer;
}
