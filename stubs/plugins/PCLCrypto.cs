// Stand-in for PCLCrypto: hash algorithms computed by System.Security.Cryptography.
using System;
using System.Security.Cryptography;

namespace PCLCrypto
{
	public enum HashAlgorithm { Md5 }

	public interface IHashAlgorithmProvider
	{
		byte[] HashData(byte[] data);
	}

	public interface IHashAlgorithmProviderFactory
	{
		IHashAlgorithmProvider OpenAlgorithm(HashAlgorithm algorithm);
	}

	public static class WinRTCrypto
	{
		public static IHashAlgorithmProviderFactory HashAlgorithmProvider { get; } = new Factory();

		class Factory : IHashAlgorithmProviderFactory
		{
			public IHashAlgorithmProvider OpenAlgorithm(HashAlgorithm algorithm) => new Provider(algorithm);
		}

		class Provider : IHashAlgorithmProvider
		{
			/// <summary>
			/// The chosen algorithm is ignored, and every provider computes MD5.
			/// </summary>
			public Provider(HashAlgorithm algorithm) { }

			public byte[] HashData(byte[] data)
			{
				using (var md5 = MD5.Create()) return md5.ComputeHash(data);
			}
		}
	}
}
