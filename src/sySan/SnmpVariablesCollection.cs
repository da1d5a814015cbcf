using System;
using System.Collections.Generic;
using Dart.Snmp;
using Dart.Snmp.SimpleType;
using System.Net;


namespace VELSATO.Application
{
    /// <summary>
    /// Serializable List that contains complete SNMP Variables with object names as a string and the SNMP Variables. 
    /// </summary>
    [Serializable]
    public class SnmpVariablesCollection
    {
        private Agent _Agent;
        private const string OID_Devices = ".2.2.";

        /// <summary>
        /// Sets/Gets the SNMP Agent
        /// </summary>
        public Agent Agent
        {
            get { return _Agent; }
            set { _Agent = value; }
        }

        private string _MibBase;

        /// <summary>
        /// Contains all Variables of a SnmpAgent
        /// </summary>
        public List<BaseSnmpObject> Variables;

        /// <summary>
        /// Class-Constructor
        /// </summary>
        /// <param name="agent"><see cref="Agent"/></param>
        /// <param name="MibBase"><see cref="_MibBase" /></param>
        public SnmpVariablesCollection(Agent agent, string MibBase)
        {
            if (agent == null)
            {
                throw new InvalidOperationException("No SNMP Agent assigned!");
            }

            // Every key is built by prefixing MibBase, so a null or empty base is rejected here.
            if (MibBase == null || MibBase == string.Empty)
            {
                throw new InvalidOperationException("No MIB assigned!");
            }


            this._Agent = agent;
            this._MibBase = MibBase;

            //Init the list of variables //
            Variables = new List<BaseSnmpObject>();


            //Add DefaultEnties to the SNMP Agent //
            this._Agent.Variables.Add(new Variable(this._Agent.Mib.GetByNodeName(NodeName.sysContact), "VELSATO GmbH"));//system.contact//
            this._Agent.Variables.Add(new Variable(this._Agent.Mib.GetByNodeName(NodeName.sysDescr), "VELSATO sySan SNMP Agent"));//system.description//
            this._Agent.Variables.Add(new Variable(this._Agent.Mib.GetByNodeName(NodeName.sysLocation), "VELSATO sySan Server"));//system.location//
            this._Agent.Variables.Add(new Variable(this._Agent.Mib.GetByNodeName(NodeName.sysName), Dns.GetHostName()));//system.name//
            // sysObjectID reports MibBase, the same base every value key is built on.
            this._Agent.Variables.Add(new Variable(this._Agent.Mib.GetByNodeName(NodeName.sysObjectID), this._MibBase));
            // The count starts at 0 and is first raised by the first SetVariable or SetIntVariable
            // call.
            this._Agent.Variables.Add(new Variable(this.GetMibInstaceCountIID(), new Integer(0)));
        }

        ~SnmpVariablesCollection()
        {

        }

        /// <summary>
        /// Modifies an existing Variable oder adds a new SNMP Variable to the Agent
        /// </summary>
        /// <param name="Name">Name of the Validation</param>
        /// <param name="Value">Value of the Validation</param>
        /// <param name="sType">Type of the Validation</param>
        /// <returns>
        /// Integer:
        /// 0: existing Value modified
        /// 1: new Value added
        /// -1: error while modifying the Value
        /// -2: error while adding the Value
        /// -3: error while updating the instance count
        /// </returns>
        public int SetVariable(string Name, string Value, SnmpValidationDataType sType)
        {
            int retVal = 0;
            string ValIID = "";


            try //Modify Value if already exisiting, else add a new one
            {
                // Find returns null when no entry has this name, so reading VariableIID throws and
                // the catch gives the name a new IID. A known name keeps its IID, so all its types
                // share one branch.
                ValIID = this.Variables.Find(delegate(BaseSnmpObject x)
                {
                    return x.Name == Name;
                }).VariableIID;
            }
            catch
            {
                ValIID = GetNextFreeIID();
            }



            // Add the value to the list of variables, if it's not already there //
            try
            {
                // This match also needs the type. If none is found, b is null and b.Value throws
                // NullReferenceException, which leads to the add path below. Any other failure
                // returns -1.
                BaseSnmpObject b = this.Variables.Find(delegate(BaseSnmpObject x)
                {
                    return x.Name == Name && x.Type == sType;
                });
                b.Value = Value;
                // The key is MibBase + ".2.2." + IID + "." + type number + ".0". For example, IID
                // "3" and a type with value 2 give MibBase + ".2.2.3.2.0".
                this._Agent.Variables[this._MibBase + OID_Devices + ValIID + "." + ((int)sType).ToString("D") + ".0"].Value = new OctetString(b.Value);

                retVal = 0;
            }
            catch (NullReferenceException)
            {
                try
                {
                    BaseSnmpObject b = new BaseSnmpObject(Name, Value, ValIID, sType);
                    this.Variables.Add(b);

                    this._Agent.Variables.Add(new Variable(this._MibBase + OID_Devices + ValIID + "." + ((int)sType).ToString("D") + ".0", new OctetString(b.Value)));
                    retVal = 1;
                }
                catch (Exception)
                {
                    retVal = -2;
                }
            }
            catch (Exception)
            {
                retVal = -1;
            }


            // This runs after both success and failure, so a failed count update replaces an
            // earlier 0, 1, -1 or -2 with -3.
            try
            {
                this._Agent.Variables[GetMibInstaceCountIID()].Value = new Integer(GetValidationInstaceCount());
            }
            catch (Exception)
            {
                retVal = -3;
            }


            return retVal;
        }

        /// <summary>
        /// This follows SetVariable step by step and returns the same codes, but the value goes to
        /// the agent as an SNMP Integer.
        /// </summary>
        public int SetIntVariable(string Name, int Value, SnmpValidationDataType sType)
        {
            int retVal = 0;
            string ValIID = "";


            try
            {
                ValIID = this.Variables.Find(delegate(BaseSnmpObject x)
                {
                    return x.Name == Name;
                }).VariableIID;
            }
            catch
            {
                ValIID = GetNextFreeIID();
            }



            // Add the value to the list of variables, if it's not already there //
            try
            {
                BaseSnmpObject b = this.Variables.Find(delegate(BaseSnmpObject x)
                {
                    return x.Name == Name && x.Type == sType;
                });
                b.Value = Value.ToString();
                this._Agent.Variables[this._MibBase + OID_Devices + ValIID + "." + ((int)sType).ToString("D") + ".0"].Value = new Integer(b.Value);

                retVal = 0;
            }
            catch (NullReferenceException)
            {
                try
                {
                    BaseSnmpObject b = new BaseSnmpObject(Name, Value.ToString(), ValIID, sType);
                    this.Variables.Add(b);

                    this._Agent.Variables.Add(new Variable(this._MibBase + OID_Devices + ValIID + "." + ((int)sType).ToString("D") + ".0", new Integer(Value)));
                    retVal = 1;
                }
                catch (Exception)
                {
                    retVal = -2;
                }
            }
            catch (Exception)
            {
                retVal = -1;
            }


            try
            {
                this._Agent.Variables[GetMibInstaceCountIID()].Value = new Integer(GetValidationInstaceCount());
            }
            catch (Exception)
            {
                retVal = -3;
            }


            return retVal;
        }

        private string GetNextFreeIID()
        {
            // This returns one more than the highest IID in use, starting at 1. An empty list
            // gives "1", and IIDs 1, 2 and 5 give "6". Gaps are never reused.
            int freeVal = 1;
            foreach(BaseSnmpObject b in this.Variables)
            {
                if (freeVal <= b.IID)
                {
                    freeVal = b.IID + 1;
                }
            }

            return freeVal.ToString("D");
        }

        public int UpdateAll()
        {
            return 0;
        }

        private string GetMibInstaceCountIID()
        {
            // The count sits under ".2.1" and the values under ".2.2", so the count key never
            // collides with a value key.
            return this._MibBase + ".2.1.0";
        }

        private int GetValidationInstaceCount()
        {
            int retVal = 0;

            try
            {
                // Only entries of type svdtName are counted, not every stored value, so a name
                // with several types counts once for its svdtName entry.
                retVal = this.Variables.FindAll(delegate(BaseSnmpObject x)
                {
                    return x.Type == SnmpValidationDataType.svdtName;
                }).Count;
            }
            catch
            {
                retVal = 0;
            }

            return retVal;
        }
    }
}
