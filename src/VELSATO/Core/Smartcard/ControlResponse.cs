using System;
using System.Dynamic;

namespace Core.Smartcard
{
  /// <summary>
  /// a class represent the result of control transmit
  /// </summary>
  public class ControlResponse
  {

    #region members

    /// <summary>
    /// data of the response (null if no data)
    /// </summary>
    public Byte[] Data { get; private set; }

    #endregion

    #region constructors

    /// <summary>
    /// constructor 
    /// </summary>
    /// <param name="data">the response data</param>
    public ControlResponse(Byte[] data)
    {
      // The response data is kept as given, with no copy or null check.
      Data = data;
    }

    #endregion
  }
}
