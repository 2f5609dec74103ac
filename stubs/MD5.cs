// Stand-in for FlowGroup.Crypto's MD5, an MD5 class for the Xbox 360, whose .NET had none.
// .NET has one, so this hands on to System.Security.Cryptography.MD5.
namespace FlowGroup.Crypto
{
    public class MD5
    {
        readonly System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create();

        public static MD5 Create()
        {
            return new MD5();
        }

        public byte[] ComputeHash(byte[] buffer)
        {
            return md5.ComputeHash(buffer);
        }
    }
}
