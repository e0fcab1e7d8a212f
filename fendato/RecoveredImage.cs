/*
 * Carries one found image with its extension and file name to NewImageEvent listeners.
 */
using System;
using System.Drawing;
namespace fendato
{
  public class RecoveredImage
  {
    public Image m_objImage;
    public String m_strExt;
    public String m_strFileName;

    public RecoveredImage()
    {
    }
  }
}
