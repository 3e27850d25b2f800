using System.Linq;

class Program
{
    static void Main()
    {
        var cities = new[] { "Oslo", "Lima", "Quito", "Riga", "Bern", "Accra", "Nairobi" };
        int longer = 4;
        var query = cities.Where(c => c.Length > longer).OrderBy(c => c).Select(c => c.ToUpper());
    }
}
