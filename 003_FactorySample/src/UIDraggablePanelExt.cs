/// <summary>
/// The application's draggable panel (NGUI UIDraggablePanel)
/// </summary>
public class UIDraggablePanelExt : UIDraggablePanel
{
}
