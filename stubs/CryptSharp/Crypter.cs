// Replacement for CryptSharp, which no registry serves: only Crypter.Blowfish.Crypt(password, salt),
// handed on to the served BCrypt.Net-Next (the salt is a crypt string such as "$2a$10$...").
namespace CryptSharp
{
    public static class Crypter
    {
        public static readonly BlowfishCrypter Blowfish = new BlowfishCrypter();
    }

    public class BlowfishCrypter
    {
        public string Crypt(string password, string salt)
        {
            return BCrypt.Net.BCrypt.HashPassword(password, salt);
        }
    }
}
