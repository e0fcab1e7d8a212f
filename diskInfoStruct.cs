/// <summary>
/// Drive summary returned by getDiskInfo; diskStatus is "Ready" or "Not Ready".
/// </summary>
public struct DiskInfo
{
  public string diskName;
  public string diskType;
  public string diskStatus;
  public long diskSize;
  public long diskFreeSpace;
};

/// <summary>
/// Geometry used to size the read step in CalculateReadStepSize.
/// </summary>
public struct DiskSectorInfo
{
  public long BytePerSec;
  public long SecPerClst;
  public long NumOfFreeClst;
  public long TotalNumClst;
};
