/// <summary>
/// The base of the server's XMLTYPE values, named from the global namespace by 097 (Devart.Data.Oracle's
/// OracleXmlValue, the direct-mode value, derives from it; the value readers return it). It is in no
/// file; nothing calls a member through it.
/// </summary>
internal abstract class OracleXmlValue
{
}
