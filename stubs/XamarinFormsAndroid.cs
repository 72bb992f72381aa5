// Stand-in for Xamarin.Forms.Platform.Android over the real Xamarin.Forms Core: Forms.Init, the
// renderer lookup and the renderer bases that the libraries derive from. No Android view is drawn.
// The main thread is a queue that the host runs, as Robolectric's paused main looper does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;
using AContext = global::Android.Content.Context;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { }
    }

    public static class Forms
    {
        public static AContext Context { get; private set; }

        public static void Init(global::Android.App.Activity activity)
        {
            Context = activity;
            // Android loads every assembly of the app at its start.
            foreach (var dll in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
                try { Assembly.LoadFrom(dll); } catch (BadImageFormatException) { }
            Device.PlatformServices = new Platform.Android.AndroidPlatformServices();
            Internals.Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public static class MainThread
    {
        static readonly Queue<Action> queue = new Queue<Action>();

        public static void Post(Action action)
        {
            lock (queue)
                queue.Enqueue(action);
        }

        // Runs what was posted, and what that work posts, until nothing is left.
        public static void RunPending()
        {
            while (true)
            {
                Action next;
                lock (queue)
                {
                    if (queue.Count == 0)
                        return;
                    next = queue.Dequeue();
                }
                next();
            }
        }
    }

    class AndroidPlatformServices : IPlatformServices
    {
        /// <summary>
        /// Always false here, on any thread; the real Android service compares the calling thread's
        /// looper with the main looper.
        /// </summary>
        public bool IsInvokeRequired => false;
        /// <summary>
        /// Fixed at Unspecified in this stub, while the real service reads the device's night-mode
        /// setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Unspecified;
        public string RuntimePlatform => Device.Android;
        public void BeginInvokeOnMainThread(Action action) => MainThread.Post(action);
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        /// <summary>
        /// This member and every one below it throw NotSupportedException here, while the real
        /// Android services implement them, so app code that starts a timer, opens a URI or hashes
        /// a string fails under this stub.
        /// </summary>
        public Ticker CreateTicker() => throw new NotSupportedException();
        public string GetHash(string input) => throw new NotSupportedException();
        public string GetMD5Hash(string input) => throw new NotSupportedException();
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => throw new NotSupportedException();
        public Color GetNamedColor(string name) => throw new NotSupportedException();
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
        public void OpenUriAction(Uri uri) => throw new NotSupportedException();
        public void StartTimer(TimeSpan interval, Func<bool> callback) => throw new NotSupportedException();
        public void QuitApplication() => throw new NotSupportedException();
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => throw new NotSupportedException();
    }

    public interface IVisualElementRenderer : IRegisterable
    {
        void SetElement(VisualElement element);
    }

    public static class Platform
    {
        // The element's renderer from the registry that Forms.Init filled, given its element.
        public static IVisualElementRenderer CreateRendererWithContext(VisualElement element, AContext context)
        {
            // There is no fallback here: for an element with no registered renderer a null comes
            // back and SetElement throws, whereas Xamarin.Forms uses a default renderer.
            var renderer = Registrar.Registered.GetHandlerForObject<IVisualElementRenderer>(element, context);
            renderer.SetElement(element);
            return renderer;
        }
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public abstract class ViewRenderer<TView, TNativeView> : global::Android.Views.View, IVisualElementRenderer
        where TView : View where TNativeView : global::Android.Views.View
    {
        protected ViewRenderer(AContext context) : base(context) { }

        protected ViewRenderer() : this(Forms.Context) { }

        public TView Element { get; private set; }
        public TNativeView Control { get; private set; }

        protected void SetNativeControl(TNativeView control) => Control = control;

        protected virtual void OnElementChanged(ElementChangedEventArgs<TView> e) { }

        public void SetElement(VisualElement element)
        {
            var oldElement = Element;
            Element = (TView)element;
            OnElementChanged(new ElementChangedEventArgs<TView>(oldElement, Element));
        }
    }

    public class LabelRenderer : ViewRenderer<Label, global::Android.Widget.TextView>
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            if (Control == null)
                SetNativeControl(new global::Android.Widget.TextView(Context));
            base.OnElementChanged(e);
        }
    }

    public class ButtonRenderer : ViewRenderer<Button, global::Android.Widget.Button>
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
            if (Control == null)
                SetNativeControl(new global::Android.Widget.Button(Context));
            base.OnElementChanged(e);
        }
    }

    public class ActivityIndicatorRenderer : ViewRenderer<ActivityIndicator, global::Android.Widget.ProgressBar>
    {
        public ActivityIndicatorRenderer(AContext context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<ActivityIndicator> e)
        {
            if (Control == null)
                SetNativeControl(new global::Android.Widget.ProgressBar(Context));
            base.OnElementChanged(e);
        }
    }
}
