/*
 * Converts between byte arrays and fixed-layout structs by staging the data in an unmanaged block
 * from AllocHGlobal, which each method frees before it returns.
 */
using System;
using System.Runtime.InteropServices;

namespace Zallavo.MCD.Communication
{
    /// <summary>
    /// C#内存拷贝函数，解决结构体及其数组拷贝
    /// </summary>
    class Memcpy
    {
        /// <summary>
        /// 字节型数组转换成结构体
        /// </summary>
        public static object ByteToStruct(byte[] bytes, Type type)
        {
            /*知识要点：结构体转byte数组，使用长度需要为结构体长度，不管其中包含什么类型的数组，都需要长度相同，
             这样才能相互转回来*/
            int size = Marshal.SizeOf(type);
            // Input shorter than the struct's marshaled size gives null, so callers must check
            // before casting; longer input is accepted and only its first size bytes are read.
            if (size > bytes.Length)
            {
                return null;
            }

            IntPtr structPtr = Marshal.AllocHGlobal(size);
            Marshal.Copy(bytes, 0, structPtr, size);
            object obj = Marshal.PtrToStructure(structPtr, type);

            Marshal.FreeHGlobal(structPtr);

            return obj;
        }

        /// <summary>
        /// 结构体转换成字节型数组
        /// </summary>
        public static byte[] StructToBytes(object structObj, int size)
        {
            // size should equal Marshal.SizeOf of the struct, because StructureToPtr writes that
            // many bytes into the block; for TrigFromPLC that is 1 + 10 + 1 + 6 + 54 = 72.
            byte[] rawDatas = new byte[size];
            IntPtr buffer = Marshal.AllocHGlobal(size);
            Marshal.StructureToPtr(structObj, buffer, false);

            Marshal.Copy(buffer, rawDatas, 0, size);

            Marshal.FreeHGlobal(buffer);

            return rawDatas;
        }
        /*利用此方法，可以直接取得结构体的第一个元素*/
        public static byte StructToBytes(object structObj, int size, int index)
        {
            byte[] rawDatas = new byte[size];
            IntPtr buffer = Marshal.AllocHGlobal(size);
            Marshal.StructureToPtr(structObj, buffer, false);

            Marshal.Copy(buffer, rawDatas, 0, size);

            Marshal.FreeHGlobal(buffer);

            // Only the first marshaled byte is returned, such as Status of SoftStatusToPLC.
            return rawDatas[0];
        }
    }
}
