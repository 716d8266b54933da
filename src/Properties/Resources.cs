/*
 * Returns the three files embedded in the assembly as byte arrays. Each property read opens the
 * manifest stream again and copies it into a new array, so every read costs a full copy and
 * returns a separate array.
 */
using System.IO;

namespace Norvetor.PBox.Properties
{
    /// <summary>
    /// The files that the build embeds in the program.
    /// </summary>
    internal static class Resources
    {
        internal static byte[] avrdude
        {
            get { return GetResource("avrdude.exe"); }
        }

        internal static byte[] avrdudeconf
        {
            get { return GetResource("avrdude.conf"); }
        }

        internal static byte[] libusb
        {
            get { return GetResource("libusb0.sys"); }
        }

        private static byte[] GetResource(string name)
        {
            // Names must match the manifest names exactly. For an unknown name the stream is null,
            // so CopyTo throws.
            using (Stream stream = typeof(Resources).Assembly.GetManifestResourceStream(name))
            using (MemoryStream memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return memory.ToArray();
            }
        }
    }
}
