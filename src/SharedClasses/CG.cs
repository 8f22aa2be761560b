using System;

namespace SharedClasses
{
    public static class CG
    {
        // Decrypts the maker's encrypted assets. The key and method are not in this code, and the assets this
        // project ships are plain (MGFX effects, PNG/JPEG images), so an encrypted file is refused.
        public static byte[] Dct(byte[] data)
        {
            throw new NotSupportedException("This asset is encrypted with the maker's own encryption, which this build cannot decrypt; only plain assets (MGFX effects, PNG/JPEG images) can be loaded.");
        }
    }
}
