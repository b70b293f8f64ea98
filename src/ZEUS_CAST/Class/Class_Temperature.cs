/*
 * Converts whole Celsius degrees to Fahrenheit in integer arithmetic, so fractional results
 * truncate; for example, 1 gives 33.
 */
using ZEUS_CAST.Page;
using System;
using System.Windows;

namespace ZEUS_CAST.Class
{
    public class Class_Temperature
    {

        public int cTof(int c)
        {
            return (c * 9) / 5 + 32;
        }

    }
}
