/*
 * Exception type whose constructor writes the given text to the console.
 */
using System;

namespace VSCom.CanApi
{
    class VSCANException : Exception
    {
        public VSCANException(string str)
        {
            System.Console.WriteLine(str);
        }
    };
    
}
//end namespace VSCom.CanApi
