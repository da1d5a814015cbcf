namespace VELSATO.WebService
{
    using System.CodeDom.Compiler;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;

    /// <remarks />
    [GeneratedCode("System.Web.Services", "4.0.30319.34209")]
    public delegate void GetPersonDataCompletedEventHandler(object sender, GetPersonDataCompletedEventArgs e);

    /// <remarks />
    [GeneratedCode("System.Web.Services", "4.0.30319.34209")]
    public delegate void GetPersonPhotoCompletedEventHandler(object sender, GetPersonPhotoCompletedEventArgs e);

    /// <remarks />
    [GeneratedCode("System.Web.Services", "4.0.30319.34209")]
    public delegate void GetValidationDataCompletedEventHandler(object sender, GetValidationDataCompletedEventArgs e);

    /// <remarks />
    [GeneratedCode("System.Web.Services", "4.0.30319.34209")]
    public delegate void SetCardDataCompletedEventHandler(object sender, SetCardDataCompletedEventArgs e);

    /// <remarks />
    [GeneratedCode("System.Web.Services", "4.6.1038.0")]
    public delegate void getPersonCompletedEventHandler(object sender, getPersonCompletedEventArgs e);

    /// <remarks />
    [GeneratedCode("System.Web.Services", "4.6.1038.0")]
    public delegate void getSportsemesterCompletedEventHandler(object sender, getSportsemesterCompletedEventArgs e);

    /// <remarks />
    [GeneratedCode("System.Web.Services", "4.6.1038.0")]
    public delegate void getValidatorDataCompletedEventHandler(object sender, getValidatorDataCompletedEventArgs e);

    /// <remarks />
    [GeneratedCode("System.Web.Services", "4.6.1038.0")]
    public delegate void getWSVersionCompletedEventHandler(object sender, getWSVersionCompletedEventArgs e);

    /// <remarks />
    [GeneratedCode("System.Web.Services", "4.6.1038.0")]
    public delegate void setCardnrMasterCompletedEventHandler(object sender, setCardnrMasterCompletedEventArgs e);

    /// <remarks />
    [GeneratedCode("System.Web.Services", "4.6.1038.0")]
    public delegate void setPrintDataCompletedEventHandler(object sender, setPrintDataCompletedEventArgs e);

    /// <remarks />
    [GeneratedCode("System.Web.Services", "4.6.1038.0")]
    public delegate void setSportDataCompletedEventHandler(object sender, setSportDataCompletedEventArgs e);
}
