// Completed-event types of the generated proxy in VELSATO.WebService.PelsaBexWS that the first commit declares or raises
// but does not hold (generated-proxy style).
namespace VELSATO.WebService.PelsaBexWS {
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    public delegate void validateCardCompletedEventHandler(object sender, validateCardCompletedEventArgs e);
}
