/*
 * Compresses or decompresses a byte array with zlib as an iterator that a caller can step across
 * frames. Each step handles one 16 KB block, and once the time slice has passed the iterator
 * yields null to hand back control. The caller must enumerate to the end, then read Output or
 * Exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Ionic.Zlib;

/// <summary>
/// Zlib compression spread over frames: Convert works in blocks and yields whenever the time
/// slice (in milliseconds) is used up. When the enumeration ends, Output holds the result, or
/// Exception what went wrong.
/// </summary>
public class SVZipCoroutine
{
	const int kBlockSize = 16 * 1024;

	readonly byte[] _input;
	readonly CompressionMode _mode;
	readonly int _sliceMilliseconds;

	public byte[] Output { get; private set; }

	public Exception Exception { get; private set; }

	public SVZipCoroutine(byte[] input, CompressionMode mode, int sliceMilliseconds)
	{
		_input = input;
		_mode = mode;
		_sliceMilliseconds = sliceMilliseconds;
	}

	public IEnumerable<object> Convert()
	{
		Output = null;
		Exception = null;

		if (_input == null)
		{
			Exception = new ArgumentNullException("input");
			yield break;
		}

		MemoryStream output = new MemoryStream();
		Stream zlib = null;
		int offset = 0;
		DateTime nextYield = DateTime.UtcNow.AddMilliseconds(_sliceMilliseconds);
		byte[] buffer = new byte[kBlockSize];

		while (true)
		{
			bool done = false;
			try
			{
				if (_mode == CompressionMode.Compress)
				{
					if (zlib == null)
					{
						// leaveOpen is true so output stays readable after zlib.Dispose writes the
						// final compressed data; Output is taken only after that.
						zlib = new ZlibStream(output, CompressionMode.Compress, CompressionLevel.Default, true);
					}
					// A 40 KB input is written as blocks of 16, 16 and 8 KB; an empty input writes
					// zero bytes and finishes on the first pass.
					int count = Math.Min(kBlockSize, _input.Length - offset);
					zlib.Write(_input, offset, count);
					offset += count;
					if (offset >= _input.Length)
					{
						zlib.Dispose();
						done = true;
					}
				}
				else
				{
					if (zlib == null)
					{
						zlib = new ZlibStream(new MemoryStream(_input), CompressionMode.Decompress);
					}
					int read = zlib.Read(buffer, 0, buffer.Length);
					if (read > 0)
					{
						output.Write(buffer, 0, read);
					}
					else
					{
						zlib.Dispose();
						done = true;
					}
				}
			}
			catch (Exception e)
			{
				Exception = e;
				yield break;
			}

			if (done)
			{
				Output = output.ToArray();
				yield break;
			}

			if (DateTime.UtcNow > nextYield)
			{
				yield return null;
				nextYield = DateTime.UtcNow.AddMilliseconds(_sliceMilliseconds);
			}
		}
	}
}
