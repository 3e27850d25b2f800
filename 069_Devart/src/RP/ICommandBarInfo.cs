using System;
using System.Drawing;
using Devart.Shell;

namespace RP
{
    /// <summary>
    /// Интерфейс общей информации CommandBar
    /// </summary>
    internal interface ICommandBarInfo
    {
        /// <summary>
        /// Имя компонента CommandBar
        /// </summary>
        string Name { get; }
        /// <summary>
        /// Имя CommandBar для отображения в UI, до 50 символов
        /// Этот параметр отображается в диалоге и контекстном меню Customize
        /// Если не задано, будет использовано значение Name
        /// </summary>
        string DisplayName { get; }
        /// <summary>
        /// Уникальный идентификатор панели
        /// </summary>
        Guid Id { get; }
        /// <summary>
        /// Строковое представление информации о CommandBar
        /// </summary>
        string Text { get; }
        /// <summary>
        /// Тип CommandBar
        /// </summary>
        CommandBarType Type { get; }
        /// <summary>
        /// Видимость CommandBar
        /// </summary>
        Visibility Visibility { get; set; }
        /// <summary>
        /// Видимость CommandBar, определяет видимость элементов управления этой панели.
        /// </summary>
        bool Visible { get; set; }
        /// <summary>
        /// Добавление новой кнопки на CommandBar
        /// </summary>
        /// <param name="cmd">ссылка на команду</param>
        /// <param name="controlType">тип кнопки</param>
        /// <param name="priority">приоритет отображения в панели</param>
        /// <returns>ссылка на кнопку</returns>
        IStudioBarControl AddControl(ICommand cmd, CommandBarControlType controlType, int priority);
        /// <summary>
        /// Удаляет CommandBar из UI
        /// </summary>
        void Delete();
        /// <summary>
        /// Удаляет кнопку из CommandBar
        /// </summary>
        void RemoveControl(IStudioBarControl item);
        /// <summary>
        /// Показывает CommandBar
        /// </summary>
        /// <param name="location">положение верхнего левого угла панели</param>
        void ShowPopup(Point location, ICommandTarget target);
    }
}
