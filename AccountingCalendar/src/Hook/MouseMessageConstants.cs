namespace AccountingCalendar.Hook
{
    /// <summary>
    /// Windows mouse message codes; values must stay equal to the Win32 WM_ constants.
    /// </summary>
    public enum MouseMessages
    {
        WM_LBUTTONDOWN = 0x0201, //Нажатие левой кнопки
        WM_LBUTTONUP = 0x0202, //Отпускание левой кнопки

        WM_MOUSEMOVE = 0x0200, //Перемещение мыши
        WM_MOUSEWHEEL = 0x020A, //Прокрутка колеса мыши

        WM_RBUTTONDOWN = 0x0204, //Нажатие правой кнопки
        WM_RBUTTONUP = 0x0205, //Отпускание правой кнопки
    }

    //Состояния кнопки
    public enum MouseConstants
    {
        /// <summary>
        /// Key state flags are bits and may be combined.
        /// </summary>
        MK_LBUTTON = 0x0001,//Левая нажата
        MK_RBUTTON = 0x0002 //Правая нажата
    }
}
