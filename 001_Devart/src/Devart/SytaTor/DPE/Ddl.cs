/*
 * Holds small data types used when emitting DDL: how a parameter gets its value, a declaration
 * index, and a trigger event. TriggerEventClass keeps an event kind and, for UPDATE, an optional
 * linked list of columns, and ToDDL writes the matching keyword and column list to an IDdlScript.
 */
using System.CodeDom.Compiler;

namespace Devart.SytaTor.DPE
{
//--------------------------------------------------------------------
// class SetParameterOptionClass
//--------------------------------------------------------------------
internal class SetParameterOptionClass
	{
	//----------------------------------------------------------------
	//
	//	enum SetParameterOptionClass.SetType
	//
	//----------------------------------------------------------------
	internal enum SetType
		{
		SimpleFromTable, //foo=SELECT -1;
		SimpleFromFunction, //foo=func(...)
		ArrayFromTable, //foo=SELECT a || ',' || b, c FROM ...
		TableRowFromTable, //SELECT INTO foo a,b,c FROM ...
		TableRowFromProcedure //proc(..., INTO foo); OR proc(INTO foo)
		}
	//--------------------------------------------------------------------

	public	SetParameterOptionClass()
		{
		// Defaults to a plain assignment from a SELECT until the caller picks another form.
		options = SetType.SimpleFromTable;
		}
	
	public SetType options;
	public string FromText;
	};
//--------------------------------------------------------------------
//---------------------------------------------------------------------------
// class StoreDeclareClass
	public class StoreDeclareClass
	{

	public StoreDeclareClass()
		{
		enIndex = 0;
		}
	public	int enIndex;
	};
//--------------------------------------------------------------------
// class TriggerEventClass
public class TriggerEventClass
	{
	//----------------------------------------------------------------
	//
	//	enum TriggerEventClass.TriggerEventType
	//
	//----------------------------------------------------------------
	public enum TriggerEventType
			{
			Insert,
			Update,
			Delete
			}
	//--------------------------------------------------------------------
	//
	//	public TriggerEventClass.TriggerEventClass(
	//
	//--------------------------------------------------------------------
	public TriggerEventClass(
			TriggerEventType ePar
			)
			{
			// INSERT and DELETE events carry no column list.
			eType = ePar;
			Columns = null;
			}

	//--------------------------------------------------------------------
	//
	//	public TriggerEventClass.TriggerEventClass(
	//
	//--------------------------------------------------------------------
	public TriggerEventClass(
			ColumnItem sClmn
			)
			{
			// Passing a column list always makes an UPDATE event whose list is written as UPDATE
			// OF.
			eType = TriggerEventType.Update;
			Columns = sClmn;
			}
	//--------------------------------------------------------------------

        //----------------------------------------------------------------
	//  public void TriggerEventClass.ToDDL(
	//
        //  void ToDDL(
	//----------------------------------------------------------------
	public void ToDDL(IDdlScript APar,ITable tableItem)
				{
				switch (eType)
					{
				        //  TriggerEventType.Insert
					case TriggerEventType.Insert:
							APar.PutString("INSERT");
							break;
					//  TriggerEventType.Update
					case TriggerEventType.Update:
							APar.PutString("UPDATE");
						
							// Columns is the head of a chain linked through m_cNext; a null head
							// writes plain UPDATE.
							if (Columns != null)
								{
								APar.PutString(" OF ");
								int	iCtr = 0;
								ColumnItem sClmn = Columns;
								while (sClmn != null)
									{
									// A column is written when there is no table, the table is
									// neither a MySQL nor a PostgreSQL item, the table's settings
									// entry at index 3 is "0", or the column itself is a MySQL or
									// PostgreSQL column item.
									if (tableItem == null ||
										(!(tableItem is MySqlTableItem) && !(tableItem is PgTableItem)) ||
										Providers.MySql.SettingsSchema.IndividualTableOptions[tableItem.Name, 3] == "0" ||
										sClmn.m_cColumn is MySqlColumnItem ||
										sClmn.m_cColumn is PgColumnItem)
										{
										// The counter counts only written columns, so skipped
										// columns leave no stray comma: columns a and b give
										// UPDATE OF a, b.
										if (iCtr++ != 0)
											APar.PutString(", ");
										APar.PutObject(sClmn.m_cColumn, false);
									}
									sClmn = sClmn.m_cNext;
									}
								}
						break;
					case TriggerEventType.Delete:
							APar.PutString("DELETE");
							break;
					}
				}
	//--------------------------------------------------------------------
	private		TriggerEventType	eType;
	private		ColumnItem			Columns;
	}
//--------------------------------------------------------------------
}
