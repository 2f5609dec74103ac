// Stand-in for XNA's Microsoft.Xna.Framework.Storage (Xbox storage-device selection), which MonoGame lacks.
// The program only names StorageDevice (a field and a setter nobody calls); saving goes through EZStorage.
namespace Microsoft.Xna.Framework.Storage
{
    public sealed class StorageDevice
    {
    }
}
