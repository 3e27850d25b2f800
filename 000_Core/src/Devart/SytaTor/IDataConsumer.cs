using System.Data;

namespace Devart.SytaTor
{
  /// <summary>
  /// Takes the result sets of an execution in place of the executor's own data tables (for example an export):
  /// told when the execution begins and ends, and handed each reader, answering the count of records it read.
  /// </summary>
  public interface IDataConsumer
  {
    void BeginConsume();

    int AcceptReader(object executor, IDataReader reader);

    void EndConsume();
  }
}
