// Stand-in for the xxHash plug-in (32-bit xxHash, XXH32), handing on to the NuGet package K4os.Hash.xxHash.
using K4os.Hash.xxHash;

public static class xxHash
{
	// len -1 hashes the whole buffer
	public static uint CalculateHash(byte[] buf, int len = -1, uint seed = 0)
	{
		var h = new XXH32(seed);
		h.Update(buf, 0, len < 0 ? buf.Length : len);
		return h.Digest();
	}
}
