/*
 * Holds named values in a sorted, case-insensitive map and converts them on read. Set overwrites
 * an existing name. Get<T> joins string lists into text and parses stored strings into int,
 * double, ulong or bool. It returns the type's default when the name is missing or parsing fails.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Devart.SytaTor.QueryProfiler;
namespace Devart.SytaTor.QueryProfiler.MySql.Internal {
internal class PropertyBag {
public int Count { get { return values.Count; } }
public bool Contains ( string name ) { return values.ContainsKey ( name ); }
public T Get<T>( string name ) {
object result;
if ( values.TryGetValue ( name, out result ) ) {
// A list is joined only when string is requested; for example, ["a","b"] becomes "a, b".
var list = result as IList<string>;
if ( list != null ) {
if ( typeof ( T ) == typeof ( string ) )
result = string.Join ( ", ", list );
}
else {
var str = result as string;
if ( str != null ) {
if ( typeof ( T ) == typeof ( int ) ) {
int val;
result = int.TryParse ( str, out val ) ? val : default(int);
}
else if ( typeof ( T ) == typeof ( double ) ) {
double val;
// The current culture is tried first, then the invariant one. Under a culture with a comma decimal
// separator, "1.5" fails the first parse and then reads as 1.5.
result = double.TryParse ( str, NumberStyles.Float, CultureInfo.CurrentCulture, out val ) 
				|| double.TryParse ( str, NumberStyles.Float, CultureInfo.InvariantCulture, out val )
				? val : default(double); 
			}
			else if ( typeof ( T ) == typeof ( ulong ) ) {
				ulong val;
				result = ulong.TryParse ( str, out val ) ? val : default(ulong);
			}
			else if ( typeof ( T ) == typeof ( bool ) ) {
				bool val;
				result = bool.TryParse ( str, out val ) && val;
			}
		}
	}
}
if ( result != null )
	return (T)result;
return default(T);
}
public void Set ( string name, object value ) { values[ name ] = value; }
public IEnumerable<string> GetNames() { return values.Keys; }
public void Remove ( string name ) { values.Remove ( name ); }
private readonly SortedList<string, object> values =
	new SortedList<string, object> ( StringComparer.OrdinalIgnoreCase );
}}
