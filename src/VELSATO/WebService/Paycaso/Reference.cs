namespace VELSATO.WebService.Paycaso
{
    using System.CodeDom.Compiler;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;

    /// <remarks />
    [GeneratedCode("System.Web.Services", "4.0.30319.18408")]
    public delegate void confirmProcessingCompletedEventHandler(object sender, confirmProcessingCompletedEventArgs e);

    /// <remarks />
    [GeneratedCode("System.Web.Services", "4.0.30319.18408")]
    public delegate void getCardInfoCompletedEventHandler(object sender, getCardInfoCompletedEventArgs e);

    /// <remarks />
    [GeneratedCode("System.Web.Services", "4.0.30319.18408")]
    public delegate void getCardTransactionsCompletedEventHandler(object sender, getCardTransactionsCompletedEventArgs e);
}
