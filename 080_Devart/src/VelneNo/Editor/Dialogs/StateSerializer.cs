/*
 * Serves as a base class that saves and loads a state object as XML. Subclasses supply the type
 * through GetStateType, the object to write through GetStateObject, and receive the read object in
 * SetStateObject. The base hooks return null or do nothing. Exceptions are passed to
 * VelneNo.Common.ErrorLog.a instead of rethrown, except where the serializer is built outside a
 * try.
 */
namespace VelneNo.Editor.Dialogs;

internal class StateSerializer : e
{
	public virtual void CopyFrom(e source)
	{
	}

	/// <summary>
	/// Serializes into memory first and only then creates the file. A serialization failure
	/// therefore fails before the existing file is truncated by FileMode.Create.
	/// </summary>
	public void SaveToFile(string fileName)
	{
		try
		{
			System.IO.MemoryStream buffer = new System.IO.MemoryStream();
			System.IO.StreamWriter bufferWriter = new System.IO.StreamWriter(buffer);
			new System.Xml.Serialization.XmlSerializer(this.GetStateType()).Serialize(bufferWriter, this.GetStateObject());
			bufferWriter.Flush();
			System.IO.Stream stream = new System.IO.FileStream(fileName, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.ReadWrite);
			try
			{
				System.IO.StreamWriter writer = new System.IO.StreamWriter(stream);
				try
				{
					// Copies the whole buffer to the file from its start, whatever the buffer's
					// position after serializing.
					buffer.WriteTo(stream);
					return;
				}
				finally
				{
					writer.Close();
				}
			}
			finally
			{
				stream.Close();
			}
		}
		catch (System.Exception ex)
		{
			VelneNo.Common.ErrorLog.a(ex);
			return;
		}
	}

	public void WriteTo(System.IO.TextWriter writer)
	{
		// Built outside the try, so a failure to build the serializer reaches the caller; only
		// Serialize failures are logged.
		System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(this.GetStateType());
		try
		{
			serializer.Serialize(writer, this.GetStateObject());
		}
		catch (System.Exception ex)
		{
			// Flushes whatever was written before the failure so it reaches the underlying writer.
			writer.Flush();
			VelneNo.Common.ErrorLog.a(ex);
		}
	}

	public void LoadFromFile(string fileName)
	{
		try
		{
			// Opened for reading while allowing others to read and write; a missing file is logged
			// and the state stays as it was.
			System.IO.Stream stream = new System.IO.FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);
			try
			{
				System.IO.StreamReader reader = new System.IO.StreamReader(stream);
				try
				{
					this.ReadFrom(reader);
					return;
				}
				finally
				{
					reader.Close();
				}
			}
			finally
			{
				stream.Close();
			}
		}
		catch (System.Exception ex)
		{
			VelneNo.Common.ErrorLog.a(ex);
			return;
		}
	}

	public void ReadFrom(System.IO.TextReader reader)
	{
		System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(this.GetStateType());
		try
		{
			// SetStateObject runs only if Deserialize succeeds; on failure the current state is
			// kept.
			this.SetStateObject(serializer.Deserialize(reader));
		}
		catch (System.Exception ex)
		{
			VelneNo.Common.ErrorLog.a(ex);
		}
	}

	public virtual System.Type GetStateType()
	{
		return null;
	}

	public virtual object GetStateObject()
	{
		return null;
	}

	public virtual void SetStateObject(object state)
	{
	}
}
