/*
 * Holds the data for one column-picking request: a position, an autocomplete flag, a start offset
 * and the list of column entries.
 */
using System.Collections.Generic;
using LanguageService=Devart.SytaTor.LanguageService;
using SyntaxTree=Devart.SytaTor.SyntaxTree;
using Shell=Devart.Shell;
using DeclarationRepository=Devart.SytaTor.DeclarationRepository;

namespace FoDi
{
  internal class ColumnPickerInfo
  {
    public int position;
    public bool autocomplete;
    public int startOffset;
    public List<ColumnInfo> columnInfos = new List<ColumnInfo>();
  }
}
