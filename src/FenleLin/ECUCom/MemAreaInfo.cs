/*
 * Plain holder for a named memory area's start address and length.
 */
using System;

namespace FenleLin.ECUCom
{
    public class MemAreaInfo
    {
        public int StartAddr;
        public int Lenght;
        public String Name;

        public MemAreaInfo()
        { 
            
        }
    }
}
