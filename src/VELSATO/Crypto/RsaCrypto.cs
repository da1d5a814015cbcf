using System.Security.Cryptography;

namespace VELSATO.Crypto
{
    /// <summary>
    /// RSA signatures in the forms AsymKeyGen uses: the key as XML (ToXmlString), the signature as hex text.
    /// </summary>
    public class RsaCrypto
    {
        /// <summary>
        /// Checks that Signature (hex, PKCS#1 v1.5 over SHA1) was made for Data with the private half of RSAParameter.
        /// </summary>
        public static bool VerifyDataFromRsaString(string RSAParameter, string Data, string Signature)
        {
            RSACryptoServiceProvider RSA = new RSACryptoServiceProvider();
            RSA.FromXmlString(RSAParameter);

            Signature = Signature ?? "";
            byte[] SignatureBArray = new byte[Signature.Length / 2];
            if (SignatureBArray.Length == 0 || StringUtils.ConvertAsciiHexString2ByteArray(ref SignatureBArray, Signature) != 0)
                return false;

            return RSA.VerifyData(StringUtils.StringToByteArray(Data), new SHA1CryptoServiceProvider(), SignatureBArray);
        }
    }
}
