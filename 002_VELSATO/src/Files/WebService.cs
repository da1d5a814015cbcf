/*
 * Holds the web service connection settings: whether to use the service, its URL, user and
 * password, a UseMensa flag and the service type. There is no constructor of its own, so the
 * strings start as null, UseMensa as false and WebServiceType as its type's default value until
 * each is set. UseWebService is kept as a string even though it carries a number.
 */
using VELSATO.WebService;

namespace VELSATO.Files
{
    //WebService Config Parameters
    public class WebService
    {
        //changes in these variables must be reflected in "HashFilesSavedInDB"
        private string _UseWebService; //int
        private string _WebUrl;
        private string _WebUser;
        private string _WebPwd;
        private bool _UseMensa;
        private VELSATO.WebService.WebServiceTypes _WebServiceType;

        //Properties
        public string UseWebService
        {
            get { return _UseWebService; }
            set { _UseWebService = value; }
        }
        public string WebUrl
        {
            get { return _WebUrl; }
            set { _WebUrl = value; }
        }
        public string WebUser
        {
            get { return _WebUser; }
            set { _WebUser = value; }
        }
        public string WebPwd
        {
            get { return _WebPwd; }
            set { _WebPwd = value; }
        }
        public bool UseMensa
        {
            get { return _UseMensa; }
            set { _UseMensa = value; }
        }

        public VELSATO.WebService.WebServiceTypes WebServiceType
        {
            get { return _WebServiceType; }
            set { _WebServiceType = value; }
        }
    }
}
