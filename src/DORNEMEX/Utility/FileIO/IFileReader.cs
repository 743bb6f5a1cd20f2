/*
 * Declares file reader and writer interfaces that hand stream encoding to an IStreamSerializer. A
 * reader opens a file, reads its bytes or deserializes it, then closes. A writer creates or
 * appends to a file, writes to it, then closes.
 */
namespace DORNEMEX.Utility.FileIO
{
	public interface IFileReader
	{
		void Open(string filename);
		void Close();

		TObject Deserialize<TObject>(IStreamSerializer ser);
		byte[] GetBytes();
	}

	public interface IFileWriter
	{
		void Append(string filename);
		void Create(string filename);
		void Close();

		void WriteString(string text);
		void WriteBytes(byte[] buf);

		void Serialize(object data, IStreamSerializer ser);
	}

	public interface IStreamSerializer
	{
		/// <summary>
		/// The async forms return an IEnumerator that makes progress as it is iterated, while
		/// Serialize and Deserialize complete in a single call.
		/// </summary>
		System.Collections.IEnumerator SerializeAsync(System.IO.Stream stream,
													  object data);

		System.Collections.IEnumerator DeserializeAsync<T>(System.IO.Stream stream);

		void Serialize(System.IO.Stream stream, object data);
		T Deserialize<T>(System.IO.Stream stream);
	}
}
