/// <summary>
/// One disk's name, type, ready status, size and free space, filled by getDiskInfo.
/// </summary>
public struct DiskInfo
{
  public string diskName;
  public string diskType;
  public string diskStatus;
  public long diskSize;
  public long diskFreeSpace;
};
