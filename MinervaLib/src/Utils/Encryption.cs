/*
 * Hashes a password with MD5 and returns the digest as dash-separated uppercase hex pairs, such as
 * "0A-1B-...".
 */
using System.Security.Cryptography;
using System.Text;

namespace MinervaLib.Utils;

public class Encryption
{
	public static string EncryptPassword(string plainPassword)
	{
		var md5 = HashAlgorithm.Create(HashAlgorithmName.MD5.Name);
		var bytes = Encoding.Default.GetBytes(plainPassword);
		return BitConverter.ToString(md5.ComputeHash(bytes));
	}
}
