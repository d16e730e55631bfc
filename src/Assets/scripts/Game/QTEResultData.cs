/// <summary>
/// Holds one QTE result: its type, a pass flag, and an x/y position and rotation, each assigned
/// directly by the constructor.
/// </summary>
public struct QTEResultData
{
  public QTE_TYPE qteType;
  public bool success;
  public float posX;
  public float posY;
  public float rotation;

  public QTEResultData(QTE_TYPE pType, bool pPass, float pPosX, float pPosY, float pRotation)
  {
    qteType = pType;
    success = pPass;
    posX = pPosX;
    posY = pPosY;
    rotation = pRotation;
  }
}
