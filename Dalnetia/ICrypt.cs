using System;

namespace Dalnetia
{
    /// <summary>
    /// COM interface of Crypt; keep this GUID fixed and the member order as it is.
    /// </summary>
    [System.Runtime.InteropServices.Guid("5B0D5E8A-1C3F-4E27-9A64-2F8B7C1D3E90")]
    [System.Runtime.InteropServices.ComVisible(true)]
    public interface ICrypt
    {
        string SHA256(string text);
        string HMAC256(string text, string key);
        string HTMLSpecialChars_Decode(string EncodedString);
        string AESDecode(string encryptedString, string key);
        string AESEncode(string plaintext, string key);
        string EncodeBase64(string text);
        string DecodeBase64(string base64Data);
        string URLDecode(string Url);
        string UrlDecodeANSI(string Url);
        string URLEncode(string Url);
        string URLEncodeANSI(string Url);
        string MD5(string input);
        string Blowfish(string data, string salt);
    }
}
