using System;
using System.Runtime.InteropServices;
using UserExceptions;

// DIOC_REGISTERS struct should be packed on word boundary
[StructLayout(LayoutKind.Sequential, Pack = 2)]
public struct DIOC_REGISTERS
{
  public uint reg_EBX;
  public uint reg_EDX;
  public uint reg_ECX;
  public uint reg_EAX;
  public uint reg_EDI;
  public uint reg_ESI;
  public uint reg_Flags;
}; // call VxD

// ControlBlock structure should be packed on word boundary
[StructLayout(LayoutKind.Sequential, Pack = 2)]
public struct ControlBlock
{
  public uint StartingSector;
  public ushort NumberOfSector;
  public IntPtr pBuffer;
};
