using System;
using System.IO;
using Ionic.Zlib;

/// <summary>
/// Zlib (RFC 1950) compression of whole buffers.
/// </summary>
public static class SVZip
{
	/// <summary>
	/// Compresses or decompresses input in one call; returns null when the input is null or is
	/// not a valid zlib stream.
	/// </summary>
	public static byte[] ConvertBytesZlib(byte[] input, CompressionMode mode)
	{
		if (input == null)
		{
			return null;
		}

		try
		{
			return mode == CompressionMode.Compress ? ZlibStream.CompressBuffer(input) : ZlibStream.UncompressBuffer(input);
		}
		catch (Exception e)
		{
			UnityEngine.Debug.LogWarning("SVZip.ConvertBytesZlib: " + e.Message);
			return null;
		}
	}
}
