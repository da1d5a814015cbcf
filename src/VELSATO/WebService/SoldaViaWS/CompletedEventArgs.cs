// Completed-event types of the generated proxy in VELSATO.WebService.SoldaViaWS that the first commit declares or raises
// but does not hold (generated-proxy style).
namespace VELSATO.WebService.SoldaViaWS {
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2046.0")]
    public delegate void getDataByCardSerialCompletedEventHandler(object sender, getDataByCardSerialCompletedEventArgs e);
}
