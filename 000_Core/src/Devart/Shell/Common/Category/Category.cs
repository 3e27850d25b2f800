// The namespace Devart.Shell.Common.Category, which 071_DevartShell/OptionPages/
// DocumentCategoriesOptionsPage imports while using no type of it (its Category, ICategory and
// CategoryShape are the Devart.Shell ones); no file of the tree declares it, so it is kept declared
// here so that the import resolves.
namespace Devart.Shell.Common.Category
{
}
