using System;
using System.Collections;

namespace Devart.Shell
{

	/// <summary>
	/// Услуга для хранения/чтения глобальных переменных в памяти
	/// Класс реализует интерфейс IGlobalsService
	/// </summary>
	public class GlobalsService : IGlobalsService
	{
		/// <summary>
		/// Таблица значений
		/// </summary>
		private Hashtable table;

		/// <summary>
		/// Конструктор
		/// </summary>
		public GlobalsService()
		{
			this.table = new Hashtable();
		}

		/// <summary>
		/// Получить данные по ключу
		/// </summary>
		/// <param name="variableName">ключ</param>
		/// <exception cref="ArgumentException">если данные не найдены по ключу</exception>
		public object this[string variableName]
		{
			get
			{
				// Reading a missing name throws instead of returning null, so a stored null can
				// still be told apart; call GetVariableExists first to avoid the exception.
				if (this.table.ContainsKey(variableName))
					return this.table[variableName];
				else
					throw new ArgumentException(String.Format(System.Globalization.CultureInfo.CurrentCulture, "Variable {0} does not exist.", variableName));
			}
			set
			{
				// Setting replaces any existing value and never throws for a name that already
				// exists.
				this.table[variableName] = value;
			}
		}

		/// <summary>
		/// Если присутствует какое-либо сохраненное значение для переменной с указанным именем, возвращает true; в противном случае возвращает false
		/// </summary>
		/// <param name="variableName">Имя переменной</param>
		/// <returns>true - если переменная существует, false - в противном случае</returns>
		public bool GetVariableExists(string variableName)
		{
			return this.table.ContainsKey(variableName);
		}


		/// <summary>
		/// Возвращает массив имен переменных
		/// </summary>
		/// <returns>Массив имен переменных</returns>
		public string[] GetVariableNames()
		{
			string[] result = new string[this.table.Count];
			// Names come back in hash order, not in the order they were added.
			this.table.Keys.CopyTo(result, 0);
			return result;
		}

		/// <summary>
		/// Возвращает true, если значение для переменной с указанным именем должно сохраняться между сеансами Visual Studio
		/// </summary>
		/// <param name="variableName">Имя переменной</param>
		/// <returns>true, если значение для переменной с указанным именем должно сохраняться между сеансами Visual Studio</returns>
		public virtual bool GetVariablePersists(string variableName)
		{
			// This in-memory store keeps nothing between sessions; SetVariablePersists throws
			// unless a subclass overrides it.
			return false;
		}

		/// <summary>
		/// Указывает, что значение для переменной с указанным именем должно сохраняться между сеансами Visual Studio
		/// </summary>
		/// <param name="variableName">Имя переменной</param>
		/// <param name="value">true, если значение должно сохраняться между сеансами</param>
		public virtual void SetVariablePersists(string variableName, bool value)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Очищает и освобождает таблицу значений
		/// </summary>
		public virtual void Unload()
		{
			// After Unload the table is null, so any later read, write or lookup throws
			// NullReferenceException; a repeated Unload does nothing.
			if (this.table != null)
			{
				this.table.Clear();
				this.table = null;
			}
		}
	}
}
