/*
 * Resolves integer ids to strings stored in a manifest resource of the executing assembly and
 * caches the results. GetString holds a lock on the shared cache and opens the resource lazily on
 * the first miss. At that point it reads a key header and computes mask once from the seed that
 * the static constructor prepared. For each id it seeks to a record, reads an info word, and may
 * follow a redirect to another id. It XOR-decodes the payload through XorDecoder.Decode, may mix
 * in the public key token, may run Decompress, and then builds the text. Results go into
 * StringCache, and after 11 cached entries the reader and key material are released.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;

internal static partial class StringResolver {
	/// <summary>
	/// Opened on the first cache miss; set back to null after the 11th cached string, so a later
	/// miss reopens the resource.
	/// </summary>
	private static EmbeddedResourceReader reader;
	private static int seed;
	/// <summary>
	/// Per-record key length, used when the header has no shared key; -1 means each record stores
	/// its own length.
	/// </summary>
	private static short keyLength;
	private static byte[] publicKeyToken;
	private static StateFlags flags;
	private static byte[] key;
	/// <summary>
	/// Also serves as the lock object for GetString, so all of the static state here is only
	/// touched under that lock.
	/// </summary>
	private static StringCache cache;
	private static int mode;
	private static int mask;

	/// <summary>
	/// Sizes the cache for 11 entries (11 doubled is 22, so 16 rounds up to 32 slots), folds
	/// constants into seed and sets Initialized, which GetString checks when it first opens the
	/// resource.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	static StringResolver() {
		int seed1 = -906177208;
		int seed2 = 267771857 + seed1;
		cache = new StringCache(11);
		seed += -~-~-~~-~-~(-1546457183 - seed1 ^ seed2);
		flags |= StateFlags.Initialized;
	}

	/// <summary>
	/// Back-reference decoder. Each control byte supplies eight flags, read low bit first. A set
	/// flag reads a two-byte reference whose count is the first byte's top six bits plus 3 (3 to
	/// 66) and whose distance is the remaining 10 bits (0 to 1023). For example, 0x08 0x05 copies 5
	/// bytes from 5 back. A clear flag copies one literal byte.
	/// </summary>
	private static void Decompress(byte[] source, int offset, byte[] target) {
		int written = 0;
		int control = 0;
		// Starting at 128 makes the first shift reach 256, so a control byte is read before the
		// first token.
		int bit = 128;
		int length = target.Length;
		while (written < length) {
			bit <<= 1;
			if (bit == 256) {
				bit = 1;
				control = source[offset++];
			}
			if ((control & bit) != 0) {
				int count = (source[offset] >> 2) + 3;
				int distance = (source[offset] << 8 | source[offset + 1]) & 1023;
				offset += 2;
				int from = written - distance;
				// A reference before the start of the output stops decoding, and the rest of
				// target stays zero.
				if (from < 0) {
					return;
				}
				// The byte-by-byte copy lets ranges overlap, so distance 1 with count 5 repeats
				// the previous byte five times; output never passes target.Length.
				while (--count >= 0 && written < length) {
					target[written++] = target[from++];
				}
			} else {
				target[written++] = source[offset++];
			}
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static string GetString(int id) {
		int seed1 = 220761175;
		int seed2 = 423876657 + seed1;
		StringCache lockObject = cache;
		Monitor.Enter(lockObject);
		try {
			int currentMask;
			int info;
			byte[] keyBytes;
			// Repeats only when a record is a redirect; each pass first checks the cache for the
			// current id.
			while (true) {
				string cached = cache.Find(id);
				if (cached != null) {
					return cached;
				}
				if (reader == null) {
					Assembly executingAssembly = Assembly.GetExecutingAssembly();
					mode |= (732724061 ^ seed1) - seed2;
					// The name has 14 characters: each of the seven ints adds its high 16 bits and
					// then its low 16 bits as chars.
					StringBuilder resourceName = new StringBuilder();
					int part = 113002455 - seed1 + seed2;
					resourceName.Append((char)(part >> 16)).Append((char)part);
					part = (seed1 ^ 1264453852) - seed2;
					resourceName.Append((char)(part >> 16)).Append((char)part);
					part = -113264588 + seed1 ^ seed2;
					resourceName.Append((char)(part >> 16)).Append((char)part);
					part = (-189646891 ^ seed1) + seed2;
					resourceName.Append((char)(part >> 16)).Append((char)part);
					part = 1402736864 - seed1 - seed2;
					resourceName.Append((char)(part >> 16)).Append((char)part);
					part = 189122775 ^ seed1 ^ seed2;
					resourceName.Append((char)(part >> 16)).Append((char)part);
					part = 113067993 - seed1 + seed2;
					resourceName.Append((char)(part >> 16)).Append((char)part);
					Stream manifestResourceStream = executingAssembly.GetManifestResourceStream(resourceName.ToString());
					reader = new EmbeddedResourceReader(manifestResourceStream);
					// A nonzero size means a shared key of that many bytes follows. Zero means the
					// next short is keyLength, which applies to every record.
					short keySize = (short)(reader.ReadInt16() ^ (short)~-~-~-(-~~-~(423897772 + seed1 - seed2)));
					if (keySize == 0) {
						keyLength = (short)(reader.ReadInt16() ^ (short)~-~-(-~~-~(-423850076 - seed1 + seed2)));
					} else {
						key = reader.ReadBytes(keySize);
					}
					AssemblyName name = executingAssembly.GetName();
					publicKeyToken = name.GetPublicKeyToken();
					// An empty token from an unsigned assembly is treated like no token, so the
					// token step below depends only on mode.
					if (publicKeyToken != null && publicKeyToken.Length == 0) {
						publicKeyToken = null;
					}
					// seed is read once and then cleared, and the derived value is kept in mask
					// for later passes.
					currentMask = seed;
					seed = 0;
					currentMask ^= seed1 ^ 665598359 ^ seed2;
					currentMask ^= seed1 + -511233145 + seed2;
					currentMask ^= 1344176241 - seed1 ^ seed2;
					currentMask ^= seed1 + 424591715 - seed2 + -~-~~-~-~-~(seed1 ^ -725936621 | seed2);
					currentMask ^= ~-~-(-~~-~(seed1 + -658873064 - seed2));
					mask = currentMask;
					mode = mode & (918300753 - seed1 ^ seed2) ^ seed1 + -865392219 + seed2;
					// If the Initialized flag is missing, mode is forced to a fixed value.
					if (((int)flags & ~-~-(-~~-(-~~(-423876675 - seed1 | seed2)))) == 0) {
						mode = 423920619 + seed1 - seed2;
					}
				} else {
					currentMask = mask;
				}
				if (mode == -423832695 - seed1 + seed2) {
					char[] chars = new char[3];
					chars[0] = (char)((725936311 ^ seed1) - seed2);
					chars[1] = '0';
					chars[2] = (char)(865399079 - seed1 ^ seed2);
					return new string(chars);
				}
				// The record offset comes from id XORed with constants and the mask, so each id
				// seeks to its own record.
				int position = id ^ -1274003494 + seed1 + seed2 ^ currentMask;
				position ^= 1084466559 - seed1 - seed2;
				reader.GetStream().Position = (long)position;
				if (key != null) {
					keyBytes = key;
				} else {
					short length;
					if (keyLength == -1) {
						length = (short)(reader.ReadInt16() ^ (-865402060 + seed1 ^ seed2) ^ position);
					} else {
						length = keyLength;
					}
					if (length == 0) {
						keyBytes = null;
					} else {
						keyBytes = reader.ReadBytes(length);
						// Each key byte is XORed with one byte of mask, cycling low to high: i = 5
						// uses (5 & 3) << 3 = 8, so bits 8 to 15.
						for (int i = 0; i != keyBytes.Length; i++) {
							keyBytes[i] ^= (byte)(mask >> ((i & 3) << 3));
						}
					}
				}
				info = reader.ReadInt32() ^ position ^ ~-(-~~-(-~-~~((-1451615512 ^ seed1) - seed2))) ^ currentMask;
				// A marker info value means a redirect. The next four bytes, ranked by
				// significance as 2, 0, 3, 1 from low to high, are combined with a negated
				// constant to form a new id.
				if (info != (-423876659 - seed1 | seed2)) {
					break;
				}
				byte[] header = reader.ReadBytes(4);
				id = (1451615510 ^ seed1) + seed2 ^ currentMask;
				id = (header[2] | header[3] << 16 | header[0] << 8 | header[1] << 24) ^ -id;
			}

			// The high bits of info are flags (skip cache, compressed, one byte per char); after
			// masking, the low bits give the payload length.
			bool skipCache = (info & (1939140831 - seed1 ^ seed2)) != 0;
			bool compressed = (info & 960747569 + seed1 - seed2) != 0;
			bool narrow = (info & (-1282084641 - seed1 ^ seed2)) != 0;
			info &= seed1 + -596963552 + seed2;
			// The argument order passes the payload as Decode's key parameter, so the payload is
			// decoded in place using the first three bytes of keyBytes.
			byte[] data = XorDecoder.Decode(keyBytes, reader.ReadBytes(info));
			if ((publicKeyToken != null) != (mode != (seed1 ^ 727474265 ^ seed2))) {
				// Each byte is XORed with token[i mod 8] rotated left by 3 bits; for example, 0x81
				// becomes 0x0C.
				for (int i = 0; i < info; i++) {
					byte b = publicKeyToken[7 & i];
					b = (byte)(b << 3 | b >> 5);
					data[i] = (byte)(data[i] ^ b);
				}
			}
			int state = mode - 12;
			byte[] bytes;
			int byteCount;
			if (!compressed) {
				bytes = data;
				byteCount = info;
			} else {
				// A compressed payload starts with its decoded length, its bytes ranked 2, 3, 0, 1
				// from low to high, and data starts at offset 4.
				byteCount = data[2] | data[0] << 16 | data[3] << 8 | data[1] << 24;
				bytes = new byte[byteCount];
				Decompress(data, 4, bytes);
			}
			string text;
			// Narrow text maps one byte to one char; otherwise all bytes are read as UTF-16
			// little-endian, two per char.
			if (narrow && state == 867006809 - seed1 - seed2) {
				char[] chars = new char[byteCount];
				for (int k = 0; k < byteCount; k++) {
					chars[k] = (char)bytes[k];
				}
				text = new string(chars);
			} else {
				text = Encoding.Unicode.GetString(bytes, 0, bytes.Length);
			}
			state += (seed1 ^ -725936224) + seed2 + (3 & state) << 5;
			// If the updated state misses the expected value, the text is replaced by a number
			// formatted with a one-character format string.
			if (state != 867010937 - seed1 - seed2) {
				int number = id + info ^ (seed1 ^ 726311591 ^ seed2) ^ state & seed1 + -865397714 + seed2;
				StringBuilder format = new StringBuilder();
				int formatChar = (725936311 ^ seed1) - seed2;
				format.Append((char)(byte)formatChar);
				text = number.ToString(format.ToString());
			}
			// Strings are interned before caching. After the 11th insert the stream is closed and
			// the token and key are dropped, so later misses reopen and re-read the header.
			if (!skipCache) {
				text = string.Intern(text);
				cache.Insert(id, text);
				if (cache.GetCount() == 11) {
					reader.Close();
					reader = null;
					publicKeyToken = null;
					key = null;
				}
			}
			return text;
		} finally {
			Monitor.Exit(lockObject);
		}
	}

	/// <summary>
	/// Reads little-endian integers through a reusable four-byte buffer; Fill throws at end of
	/// stream, while ReadBytes returns a shorter array.
	/// </summary>
	private sealed class EmbeddedResourceReader {
		private Stream stream;
		private byte[] buffer;

		public EmbeddedResourceReader(Stream stream) {
			this.stream = stream;
			this.buffer = new byte[4];
		}

		public Stream GetStream() {
			return this.stream;
		}

		public short ReadInt16() {
			this.Fill(2);
			return (short)(this.buffer[0] | this.buffer[1] << 8);
		}

		public int ReadInt32() {
			this.Fill(4);
			return this.buffer[0] | this.buffer[1] << 8 | this.buffer[2] << 16 | this.buffer[3] << 24;
		}

		private void ThrowEndOfStream() {
			throw new EndOfStreamException();
		}

		/// <summary>
		/// Loops because Stream.Read may return fewer bytes than asked; a zero return means end of
		/// stream.
		/// </summary>
		private void Fill(int numberOfBytes) {
			int offset = 0;
			int read = 0;
			if (numberOfBytes == 1) {
				read = this.stream.ReadByte();
				if (read == -1) {
					this.ThrowEndOfStream();
				}
				this.buffer[0] = (byte)read;
				return;
			}
			do {
				read = this.stream.Read(this.buffer, offset, numberOfBytes - offset);
				if (read == 0) {
					this.ThrowEndOfStream();
				}
				offset += read;
			} while (offset < numberOfBytes);
		}

		/// <summary>
		/// Clears the field before closing the stream, so a second Close does nothing to the
		/// stream.
		/// </summary>
		public void Close() {
			Stream current = this.stream;
			this.stream = null;
			if (current != null) {
				current.Close();
			}
			this.buffer = null;
		}

		/// <summary>
		/// A negative count throws; an early end returns only the bytes actually read.
		/// </summary>
		public byte[] ReadBytes(int count) {
			if (count < 0) {
				throw new ArgumentOutOfRangeException();
			}
			byte[] array = new byte[count];
			int offset = 0;
			do {
				int read = this.stream.Read(array, offset, count);
				if (read == 0) {
					break;
				}
				offset += read;
				count -= read;
			} while (count > 0);
			if (offset != array.Length) {
				byte[] trimmed = new byte[offset];
				Buffer.BlockCopy(array, 0, trimmed, 0, offset);
				array = trimmed;
			}
			return array;
		}
	}

	/// <summary>
	/// Open-addressed hash table with linear probing over a power-of-two array, using the int key
	/// itself as the hash.
	/// </summary>
	internal sealed class StringCache {
		private StringCache.CacheEntry[] entries;
		private int count;

		public StringCache() {
			this.entries = new StringCache.CacheEntry[16];
		}

		/// <summary>
		/// Doubles the requested capacity and rounds up to a power of two of at least 16; if the
		/// doubling overflows, it falls back to 16 slots.
		/// </summary>
		public StringCache(int capacity) {
			int size = 16;
			capacity <<= 1;
			while (size < capacity && size > 0) {
				size <<= 1;
			}
			if (size < 0) {
				size = 16;
			}
			this.entries = new StringCache.CacheEntry[size];
		}

		public int GetCount() {
			return this.count;
		}

		/// <summary>
		/// Doubles the table and reinserts every non-null value; if the doubled length would
		/// overflow, the table is kept as it is.
		/// </summary>
		private void Grow() {
			StringCache.CacheEntry[] array = this.entries;
			int length = array.Length;
			int newLength = length * 2;
			if (newLength <= 0) {
				return;
			}
			StringCache.CacheEntry[] grown = new StringCache.CacheEntry[newLength];
			int newCount = 0;
			for (int i = 0; i < length; i++) {
				string text = array[i].value;
				if (text != null) {
					int hash = array[i].hash;
					int slot = hash & newLength - 1;
					while (grown[slot].value != null) {
						slot++;
						if (slot >= newLength) {
							slot = 0;
						}
					}
					grown[slot].value = text;
					grown[slot].hash = hash;
					newCount++;
				}
			}
			this.entries = grown;
			this.count = newCount;
		}

		/// <summary>
		/// Probes from key &amp; (length - 1) until the hash matches or an empty slot ends the
		/// chain; a miss returns null.
		/// </summary>
		public string Find(int key) {
			StringCache.CacheEntry[] array = this.entries;
			int length = array.Length;
			int slot = key & length - 1;
			while (array[slot].hash != key) {
				if (array[slot].value == null) {
					break;
				}
				slot++;
				if (slot >= length) {
					slot = 0;
				}
			}
			return array[slot].value;
		}

		/// <summary>
		/// An existing key only replaces its value. A new key raises count, and a count above half
		/// the length grows the table, so with 32 slots the 17th key doubles it to 64.
		/// </summary>
		public void Insert(int key, string value) {
			StringCache.CacheEntry[] array = this.entries;
			int length = array.Length;
			int limit = length >> 1;
			int slot = key & length - 1;
			while (true) {
				int hash = array[slot].hash;
				bool empty = array[slot].value == null;
				if (hash == key || empty) {
					array[slot].value = value;
					if (empty) {
						array[slot].hash = key;
						this.count++;
						if (this.count > limit) {
							this.Grow();
						}
					}
					return;
				}
				slot++;
				if (slot >= length) {
					slot = 0;
				}
			}
		}

		internal struct CacheEntry {
			public int hash;
			public string value;
		}
	}
}
