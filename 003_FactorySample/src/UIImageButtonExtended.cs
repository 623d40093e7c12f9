/// <summary>
/// The application's image button (NGUI UIImageButton)
/// </summary>
public class UIImageButtonExtended : UIImageButton
{
}
