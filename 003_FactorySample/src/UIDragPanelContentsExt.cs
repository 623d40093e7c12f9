/// <summary>
/// The application's draggable panel contents (NGUI UIDragPanelContents)
/// </summary>
public class UIDragPanelContentsExt : UIDragPanelContents
{
}
