/*
 * Runs an SNMP agent whose variables live under a fixed enterprise OID base, and answers each
 * incoming request after refreshing those variables. The constructor starts the agent with
 * RequestHandler as its callback, so requests can arrive as soon as construction ends.
 * RegisterEndpoint and RegisterIntEndpoint add string or integer variables through the shared
 * SnmpVariablesCollection. On each request the handler traces every variable, calls UpdateAll,
 * raises OnValidationAction, and only then builds and sends the response. BaseSnmpObject holds one
 * variable's name, value, instance id and type.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Dart.Snmp;

namespace VELSATO.Application
{
  public class SNMP_Agent
  {
    #region Delegates ------------------------------------------------------------------
    public event ValidationAction OnValidationAction;
    public event LicenseAction OnLicenseAction;
    public event ResetAction OnResetDeviceAction;
    #endregion

    #region Private -------------------------------------------------------------------
    private Agent _Agent;
    private SnmpVariablesCollection _Snmp;
    #endregion

    #region Const ---------------------------------------------------------------------
    public const string STR_MIB_BASE             = "1.3.6.1.4.1.50193.1";
    #endregion

    #region Constructor ---------------------------------------------------------------
    public SNMP_Agent()
    {
      _Agent = new Agent();
      _Snmp = new SnmpVariablesCollection(_Agent, STR_MIB_BASE);
      _Agent.Start(RequestHandler, null);
    }

    /// <summary>
    /// Closes the agent when the garbage collector finalizes this object, then clears the reference
    /// so a second pass does nothing.
    /// </summary>
    ~SNMP_Agent()
    {
      if (_Agent != null)
      {
        _Agent.Close();
      }
      _Agent = null;
    }
    #endregion

    #region Public --------------------------------------------------------------------
    public int RegisterEndpoint(string Name, string Value, SnmpValidationDataType sType)
    {
      return _Snmp.SetVariable(Name, Value, sType);
    }

    public int RegisterIntEndpoint(string Name, int Value, SnmpValidationDataType sType)
    {
      return _Snmp.SetIntVariable(Name, Value, sType);
    }
    #endregion

    #region Events ---------------------------------------------------------------------
    /// <summary>
    /// The two trace loops only log the agent's and the collection's variables as they stand before
    /// the refresh.
    /// </summary>
    private void RequestHandler(Agent source, RequestMessage request, object notUsed)
    {
      foreach (var entry in _Agent.Variables.ToArray())
      {
        Trace.WriteLine("Variable: " + entry.Key + " - " + entry.Value.Id + " :: " + entry.Value.Value);
      }

      foreach (BaseSnmpObject sO in _Snmp.Variables)
      {
        Trace.WriteLine("BaseSnmpObject: " + sO.Name + " - " + sO.VariableIID + " :: " + sO.Value);
      }

      _Snmp.UpdateAll();
      if (OnValidationAction != null)
      {
        OnValidationAction(null);
      }

      // The response is created after the handlers refreshed the values, so it carries them.
      ResponseMessage response = _Agent.CreateResponse(request);
      _Agent.Send(response, request.Origin);
    }
    #endregion
  }

  [Serializable]
  public class BaseSnmpObject 
  {
    public string Name;
    public string UID;
    public string VariableIID;
    public string Value;
    public SnmpValidationDataType Type;

    #region Auto generated properties
    /// <summary>
    /// Parses VariableIID as an integer, and any parse failure yields -1; for example "7" gives 7,
    /// while "1.3" or "abc" gives -1.
    /// </summary>
    public int IID
    {
      get
      {
        try 
        { 
          return Convert.ToInt32(VariableIID); 
        } 
        catch 
        { 
          return -1; 
        }
      }
    }
    #endregion

    /// <summary>
    /// Throws, so instances can only be built through the two constructors below.
    /// </summary>
    public BaseSnmpObject()
    {
      throw new System.NotSupportedException();
    }

    public BaseSnmpObject(string Name, string Value, int Idx, SnmpValidationDataType Type)
    {
      UID = System.Guid.NewGuid().ToString();
      this.Name = Name;
      this.Value = Value;
      // Formats the index as plain decimal digits, e.g. 12 becomes "12" and -3 becomes "-3".
      VariableIID = Idx.ToString("D");
      this.Type = Type;
    }

    public BaseSnmpObject(string Name, string Value, string IID, SnmpValidationDataType Type)
    {
      UID = System.Guid.NewGuid().ToString();
      this.Name = Name;
      this.Value = Value;
      this.VariableIID = IID;
      this.Type = Type;
    }
  }
}
