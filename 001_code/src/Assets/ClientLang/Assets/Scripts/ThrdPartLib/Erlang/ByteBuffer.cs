/*
 * Big-endian byte buffer. Writes append to a growing list and reads advance a cursor from the
 * start, so values come back in the order they were written.
 */
using System.Collections.Generic;
using System.Text;

/// <summary>
/// 字节缓冲: 大端序(与 Erlang 网络字节序一致); 写入追加到末尾, 读取从头依次向后
/// 字符串 = int 字节数 + UTF-8 字节
/// </summary>
public class ByteBuffer {

	private List<byte> data = new List<byte>();
	private int position;

	public void writeShort (short v) {
		data.Add((byte)(v >> 8));
		data.Add((byte)v);
	}

	public void writeInt (int v) {
		data.Add((byte)(v >> 24));
		data.Add((byte)(v >> 16));
		data.Add((byte)(v >> 8));
		data.Add((byte)v);
	}

	public void writeString (string s) {
		byte[] bytes = Encoding.UTF8.GetBytes(s);
		writeInt(bytes.Length);
		data.AddRange(bytes);
	}

	public short readShort () {
		// The shifted high byte and the low byte form an int before the cast, so bytes FF FE give
		// -2.
		short v = (short)(data[position] << 8 | data[position + 1]);
		position += 2;
		return v;
	}

	public int readInt () {
		// For example, bytes 00 00 01 02 read as 258.
		int v = data[position] << 24 | data[position + 1] << 16 | data[position + 2] << 8 | data[position + 3];
		position += 4;
		return v;
	}

	public string readString () {
		int n = readInt();
		string s = Encoding.UTF8.GetString(data.GetRange(position, n).ToArray());
		position += n;
		return s;
	}
}
