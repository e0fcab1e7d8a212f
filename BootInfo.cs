/*
 * Holds values read from a disk image's boot area; searchImages checks no_sects, sec_per_part and
 * bytes_per_sec to decide whether a FAT-based search is attempted.
 */
using System.Runtime.InteropServices;
using UserExceptions;

[StructLayout(LayoutKind.Sequential)]
public struct BootInfo
{
  public byte[] code;// [3];

  public char[] system_id; // [8];
  public ushort bytes_per_sec;
  public byte sec_per_clus;
  public ushort res_sec;
  public byte fat_copies;
  public ushort root_dir_entry;
  public ushort no_sects;
  public byte format_id;
  public ushort sec_per_fat;
  public ushort sec_per_trk;
  public ushort no_sides;
  public uint no_hid_sec;
  public uint hid_sec_per_part;
  public uint sec_per_part;

  public char[] fat_format; // [8];

  public byte[] disk_signature;
  public ushort boot_info_damage;
};
