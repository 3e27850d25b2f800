namespace Devart.SytaTor.SqlSearch
{
}
