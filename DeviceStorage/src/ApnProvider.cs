/*
 * Maps named APN providers, with Domains kept as a byte-array blob column.
 */
using SQLite;

namespace DeviceStorage
{
  public class ApnProvider
  {
    [PrimaryKey, AutoIncrement]
    public int Id { set; get; }
    public string Name { set; get; }
    public byte[] Domains { set; get; }
  }
}
