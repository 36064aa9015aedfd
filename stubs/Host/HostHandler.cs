// Stand-in for the phone platform's handlers: on a phone each page and the window get a native
// handler. Here a handler with no native view, holding only the MauiContext, which is what MAUI
// needs to treat a page as shown (IsPlatformEnabled) and to subscribe its AlertManager.
namespace QUAVERIX.Host;

public sealed class HostHandler(IMauiContext context) : IViewHandler
{
    public IMauiContext? MauiContext { get; private set; } = context;
    public IElement? VirtualView { get; private set; }
    IView? IViewHandler.VirtualView => VirtualView as IView;
    public object? PlatformView => null;
    public object? ContainerView => null;
    public bool HasContainer { get; set; }

    public void SetMauiContext(IMauiContext mauiContext) => MauiContext = mauiContext;
    public void SetVirtualView(IElement view) => VirtualView = view;
    public void UpdateValue(string property) { }
    public void Invoke(string command, object? args = null) { }
    public void DisconnectHandler() => VirtualView = null;
    public Size GetDesiredSize(double widthConstraint, double heightConstraint) => Size.Zero;
    public void PlatformArrange(Rect frame) { }
}
