// Stand-in for the game's online server (it can't be had): the blank PNG it serves for every picture.
using System;
using System.Buffers.Binary;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace GameBackend {
	/// <summary>
	/// Builds one 64 by 32 white PNG: its filtered rows are zlib-compressed, and each chunk is
	/// written as length, type, data and a CRC-32 over the type and data.
	/// </summary>
	static class Png {
		public static readonly byte[] Blank = Make(64, 32);

		// white RGB image, 8 bits per channel
		static byte[] Make(int w, int h) {
			var raw = new byte[(w * 3 + 1) * h];
			for (int i = 0; i < raw.Length; i++)
				raw[i] = i % (w * 3 + 1) == 0 ? (byte)0 : (byte)255;	// filter byte 0, then pixels
			var z = new MemoryStream();
			using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true))
				zs.Write(raw);
			var ihdr = new byte[13];
			BinaryPrimitives.WriteInt32BigEndian(ihdr, w);
			BinaryPrimitives.WriteInt32BigEndian(ihdr.AsSpan(4), h);
			ihdr[8] = 8; ihdr[9] = 2;
			var s = new MemoryStream();
			s.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			Chunk(s, "IHDR", ihdr);
			Chunk(s, "IDAT", z.ToArray());
			Chunk(s, "IEND", new byte[0]);
			return s.ToArray();
		}

		static void Chunk(Stream s, string type, byte[] data) {
			var b = new byte[4];
			BinaryPrimitives.WriteInt32BigEndian(b, data.Length);
			s.Write(b);
			var body = new byte[data.Length + 4];
			Encoding.ASCII.GetBytes(type).CopyTo(body, 0);
			data.CopyTo(body, 4);
			s.Write(body);
			uint c = 0xFFFFFFFF;
			foreach (byte x in body) {
				c ^= x;
				for (int k = 0; k < 8; k++)
					c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
			}
			BinaryPrimitives.WriteUInt32BigEndian(b, ~c);
			s.Write(b);
		}
	}
}
