// Replaces Nova.LCT.GigabitSystem.Log, a library of the larger program that this repository lacks.
using System;

namespace Nova.LCT.GigabitSystem.Log
{
    /// <summary>
    /// System log
    /// </summary>
    public static class SystemLogCtrl
    {
        public static void Info(string message)
        {
            Console.WriteLine("{0:yyyy-MM-dd HH:mm:ss.fff} {1}", DateTime.Now, message);
        }
    }
}
