/*
 * Provides helpers for a diagram canvas built on Avalonia and F# function types. It computes
 * z-indexes from a layer and an element kind, orders placements, and measures text. It also builds
 * observable streams over pointer and key input and hit-tests the control under the pointer. The
 * pointer stream wraps Avalonia events in F# events through adder, remover and forwarder closures,
 * then filters, maps and merges them. Each key-stream subscription attaches its own routed
 * handler.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Collections;
using System.Reflection;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.VisualTree;

using Interaction;
using App.Diagrams.Descriptors;
namespace Interaction{
/// <summary>
/// Each layer owns a band of ten z values, and kinds add at most 7. So anything on a higher layer
/// sits above everything on lower layers.
/// </summary>
[RequireQualifiedAccess]
[CompilationRepresentation(CompilationRepresentationFlags.ModuleSuffix)]
[CompilationMapping(SourceConstructFlags.Module)]
public static class ZOrder{
/// <summary>
/// Adds the kind's tag to ten times the layer when the tag is 1 to 7, and adds nothing for any
/// other tag. For example, layer 2 with tag 3 gives 23, and layer 2 with tag 0 gives 20. Within one
/// layer, kinds therefore stack in tag order.
/// </summary>
[CompilationArgumentCounts(new int[]{1, 1})]
[CompilationSourceName("zIndex")]
public static int ZIndex(int layer, ElementKind kind){
int tag = kind.Tag;

       switch (tag)
        {
            case 1:
            
              return 10 * layer + 1;
            
            case 2:
            
              return 10 * layer + 2;
            
            case 3:
            
              return 10 * layer + 3;
            
            case 4:
            
              return 10 * layer + 4;
            
            case 5:
            
              return 10 * layer + 5;
            
            case 6:
            
              return 10 * layer + 6;
            
            case 7:
            
              return 10 * layer + 7;
            
            default:
            
              return 10 * layer;
        }}
}
}
namespace Interaction{
internal static partial class Helpers{
/// <summary>
/// Created once by the static constructor and returned by GlobalAccess.Default, so every reader
/// shares this one instance.
/// </summary>
[DebuggerBrowsable(DebuggerBrowsableState.Never)]
internal static readonly SharedContext SharedState;
[DebuggerBrowsable(DebuggerBrowsableState.Never)]
internal static int Counter;
static Helpers(){
SharedState=new SharedContext();
}
/// <summary>
/// Adapts a CanvasAttacher to an F# function from canvas to disposable by passing the canvas
/// straight to its Invoke.
/// </summary>
[Serializable]
internal sealed class CanvasDisposableFunc: FSharpFunc<Canvas, IDisposable>{
public CanvasAttacher Inner;
[DebuggerNonUserCode]
internal CanvasDisposableFunc(CanvasAttacher inner){this.Inner=inner;}
public override IDisposable Invoke(Canvas canvas){
return this.Inner.Invoke(canvas);}
}
[Serializable]
[CompilationMapping(SourceConstructFlags.Closure)]
[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
[SpecialName]
internal sealed class EmptyDisposable: IDisposable{
void IDisposable.Dispose(){}
}
/// <summary>
/// Attach function that hooks nothing. Each call returns a new no-op disposable, while the function
/// itself is shared through Instance.
/// </summary>
[Serializable]
internal sealed class EmptyDisposableFactory: FSharpFunc<Canvas, IDisposable>{
[DebuggerNonUserCode]
internal EmptyDisposableFactory(){}
public override IDisposable Invoke(Canvas canvas){
return new EmptyDisposable();}
internal static readonly EmptyDisposableFactory Instance=new EmptyDisposableFactory();
}
[Serializable]
[CompilationMapping(SourceConstructFlags.Closure)]
[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
[SpecialName]
internal sealed partial class DisposablePair: IDisposable{
public IDisposable First;
public IDisposable Second;
/// <summary>
/// Disposes First before Second. An exception thrown from First stops Second from being disposed.
/// </summary>
void IDisposable.Dispose(){
First.Dispose();
this.Second.Dispose();
}
}
/// <summary>
/// Attaches Left and then Right to the same canvas. The two results are wrapped in one disposable,
/// so a single Dispose undoes both in that same order.
/// </summary>
[Serializable]
internal sealed class DisposablePairFunc: FSharpFunc<Canvas, IDisposable>{
public CanvasHandler Left;
public CanvasHandler Right;
[DebuggerNonUserCode]
internal DisposablePairFunc(CanvasHandler left, CanvasHandler right){this.Left=left;
this.Right=right;}
public override IDisposable Invoke(Canvas canvas){
IDisposable first=this.Left.Attach.Invoke(canvas);

IDisposable second=this.Right.Attach.Invoke(canvas);

return new DisposablePair(first, second);
}
}
/// <summary>
/// Orders placements by rank (Point 0, Auto 1, Hidden 2), so points sort first and hidden
/// placements last. For example, a Point against a Hidden returns 0 - 2 = -2. Equal ranks that are
/// not Point compare as 0. Two points compare by X, then by Y when X ties.
/// </summary>
internal static int CompareItems(Placement left, Placement right, Unit unit){
int leftRank=left is Placement.Hidden ? 2 : (left is Placement.Auto ? 1 : 0);
int rightRank=right is Placement.Hidden ? 2 : (right is Placement.Auto ? 1 : 0);
if(leftRank!=rightRank){
return leftRank-rightRank;}
if(!(left is Placement.Point)){
return 0;}
Placement.Point leftPoint=(Placement.Point)left;
Placement.Point rightPoint=(Placement.Point)right;
System.Collections.IComparer comparer=LanguagePrimitives.GenericComparer;
double first=leftPoint.X;
double second=rightPoint.X;
int result;
// These three tests settle every ordinary pair of doubles. Only a NaN on either side fails all
// three and falls through to the F# generic comparison.
if(first<second){
result=-1;
}
else if(first>second){
result=1;
}
else if(first==second){
result=0;
}
else{
result=LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comparer, first, second);
}
if(result!=0){
return result;}
// Y is reached only when the X values are equal. For example, (1, 5) against (1, 2) returns 1.
first=leftPoint.Y;
second=rightPoint.Y;
if(first<second){
return-1;}
if(first>second){
return 1;}
if(first==second){
return 0;}
return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comparer, first, second);
}
/// <summary>
/// Same ordering as the overload above, except that a NaN coordinate is settled by the comparer the
/// caller passes in.
/// </summary>
internal static int CompareItems(System.Collections.IComparer comparer, Placement left, Placement right, Unit unit){
int leftRank=left is Placement.Hidden ? 2 : (left is Placement.Auto ? 1 : 0);
int rightRank=right is Placement.Hidden ? 2 : (right is Placement.Auto ? 1 : 0);
if(leftRank!=rightRank){
return leftRank-rightRank;}
if(!(left is Placement.Point)){
return 0;}
Placement.Point leftPoint=(Placement.Point)left;
Placement.Point rightPoint=(Placement.Point)right;
double first=leftPoint.X;
double second=rightPoint.X;
int result;
if(first<second){
result=-1;
}
else if(first>second){
result=1;
}
else if(first==second){
result=0;
}
else{
result=LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comparer, first, second);
}
if(result!=0){
return result;}
first=leftPoint.Y;
second=rightPoint.Y;
if(first<second){
return-1;}
if(first>second){
return 1;}
if(first==second){
return 0;}
return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comparer, first, second);
}
}
[CompilationMapping(SourceConstructFlags.Module)]
public static class TextMeasurer{
/// <summary>
/// Lays out a new TextBlock that is not in any visual tree against a limit of Double.MaxValue in
/// both directions, so the limit never cuts the text short. The resulting desired width and height
/// are returned as a pair.
/// </summary>
public static Tuple<double, double>MeasureText(string text){


TextBlock textBlock=new TextBlock();
textBlock.Text =text;

Avalonia.Size available=new global::Avalonia.Size(Double.MaxValue, Double.MaxValue);
            textBlock.Measure(available);

Avalonia.Size desired= textBlock.DesiredSize;
double width=desired.Width;


Avalonia.Size desiredAgain= textBlock.DesiredSize;





return new Tuple<double, double>(width, desiredAgain.Height);}
}
[CompilationMapping(SourceConstructFlags.Module)]
public static partial class InputObservables{
/// <summary>
/// Produces one stream that fires when the control loses pointer capture or receives a press with
/// the right button down; all other presses are dropped. Both event kinds are upcast to EventArgs
/// so Merge can combine them. The adder and remover closures hook and unhook the control's events
/// as handlers are added to and removed from the F# events.
/// </summary>
[CompilationArgumentCounts(new int[]{1, 0})]
public static IObservable<EventArgs>PointerEvents(Control control){
IEvent<EventHandler<PointerCaptureLostEventArgs>, PointerCaptureLostEventArgs> captureLost=Microsoft.FSharp.Core.CompilerServices.RuntimeHelpers.CreateEvent<EventHandler<PointerCaptureLostEventArgs>, PointerCaptureLostEventArgs>(new PointerCaptureLostAdder(control), new PointerCaptureLostRemover(control), CaptureLostHandlerFactory.Instance);

IObservable<EventArgs>captureLostArgs=ObservableModule.Map(CaptureLostToEventArgs.Instance, captureLost);

IEvent<EventHandler<PointerPressedEventArgs>, PointerPressedEventArgs> pressed=Microsoft.FSharp.Core.CompilerServices.RuntimeHelpers.CreateEvent<EventHandler<PointerPressedEventArgs>, PointerPressedEventArgs>(new PointerPressedAdder(control), new PointerPressedRemover(control), PressedHandlerFactory.Instance);

IObservable<EventArgs>rightPressedArgs=ObservableModule.Map(PressedToEventArgs.Instance, ObservableModule.Filter(new RightButtonFilter(control), pressed));



return ObservableModule.Merge(captureLostArgs, rightPressedArgs);}
/// <summary>
/// Hooks a handler onto PointerCaptureLost. Returning null stands for the F# unit value, as in
/// every adder and remover here.
/// </summary>
[Serializable]
internal sealed class PointerCaptureLostAdder: FSharpFunc<EventHandler<PointerCaptureLostEventArgs>, Unit>{
public Control Target;
[DebuggerNonUserCode]
internal PointerCaptureLostAdder(Control target){this.Target=target;}
public override Unit Invoke(EventHandler<PointerCaptureLostEventArgs>handler){
this.Target.PointerCaptureLost +=handler;
return null;}
}
[Serializable]
internal sealed class PointerCaptureLostRemover: FSharpFunc<EventHandler<PointerCaptureLostEventArgs>, Unit>{
public Control Target;
[DebuggerNonUserCode]
internal PointerCaptureLostRemover(Control target){this.Target=target;}
public override Unit Invoke(EventHandler<PointerCaptureLostEventArgs>handler){
this.Target.PointerCaptureLost -=handler;
return null;}
}
/// <summary>
/// Lets a curried F# handler, which takes the sender and then the args, fit the .NET EventHandler
/// delegate shape.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.Closure)]
[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
[SpecialName]
internal sealed class CaptureLostForwarder{
[DebuggerBrowsable(DebuggerBrowsableState.Never)]
public FSharpFunc<object, FSharpFunc<PointerCaptureLostEventArgs, Unit>>Handler;
public CaptureLostForwarder(FSharpFunc<object, FSharpFunc<PointerCaptureLostEventArgs, Unit>>handler){Handler=handler;}
internal void Forward(object sender, PointerCaptureLostEventArgs args){
FSharpFunc<object, PointerCaptureLostEventArgs>.InvokeFast<Unit>(Handler, sender, args);
}
}
/// <summary>
/// Wraps each F# handler in a fresh forwarder and returns that forwarder's delegate, which the
/// adder and remover then receive.
/// </summary>
[Serializable]
internal sealed class CaptureLostHandlerFactory: FSharpFunc<FSharpFunc<object, FSharpFunc<PointerCaptureLostEventArgs, Unit>>,EventHandler<PointerCaptureLostEventArgs>>{
[DebuggerNonUserCode]
internal CaptureLostHandlerFactory(){}
public override EventHandler<PointerCaptureLostEventArgs>Invoke(FSharpFunc<object, FSharpFunc<PointerCaptureLostEventArgs, Unit>>handler){
return new EventHandler<PointerCaptureLostEventArgs>(new CaptureLostForwarder(handler).Forward);}
internal static readonly CaptureLostHandlerFactory Instance=new CaptureLostHandlerFactory();
}
/// <summary>
/// Returns the same args object typed as EventArgs, so both sources share one element type for
/// Merge.
/// </summary>
[Serializable]
internal sealed class CaptureLostToEventArgs: FSharpFunc<PointerCaptureLostEventArgs, EventArgs>{
[DebuggerNonUserCode]
internal CaptureLostToEventArgs(){}
public override EventArgs Invoke(PointerCaptureLostEventArgs args){
return args;}
internal static readonly CaptureLostToEventArgs Instance=new CaptureLostToEventArgs();
}
[Serializable]
internal sealed class PressedToEventArgs: FSharpFunc<PointerPressedEventArgs, EventArgs>{
[DebuggerNonUserCode]
internal PressedToEventArgs(){}
public override EventArgs Invoke(PointerPressedEventArgs args){
return args;}
internal static readonly PressedToEventArgs Instance=new PressedToEventArgs();
}
/// <summary>
/// Adder and remover for PointerPressed, used just like the capture-lost pair.
/// </summary>
[Serializable]
internal sealed class PointerPressedAdder: FSharpFunc<EventHandler<PointerPressedEventArgs>, Unit>{
public Control Target;
[DebuggerNonUserCode]
internal PointerPressedAdder(Control target){this.Target=target;}
public override Unit Invoke(EventHandler<PointerPressedEventArgs>handler){
this.Target.PointerPressed +=handler;
return null;}
}
[Serializable]
internal sealed class PointerPressedRemover: FSharpFunc<EventHandler<PointerPressedEventArgs>, Unit>{
public Control Target;
[DebuggerNonUserCode]
internal PointerPressedRemover(Control target){this.Target=target;}
public override Unit Invoke(EventHandler<PointerPressedEventArgs>handler){
this.Target.PointerPressed -=handler;
return null;}
}
[Serializable]
[CompilationMapping(SourceConstructFlags.Closure)]
[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
[SpecialName]
internal sealed class PressedForwarder{
[DebuggerBrowsable(DebuggerBrowsableState.Never)]
public FSharpFunc<object, FSharpFunc<PointerPressedEventArgs, Unit>>Handler;
public PressedForwarder(FSharpFunc<object, FSharpFunc<PointerPressedEventArgs, Unit>>handler){Handler=handler;}
internal void Forward(object sender, PointerPressedEventArgs args){
FSharpFunc<object, PointerPressedEventArgs>.InvokeFast<Unit>(Handler, sender, args);
}
}
[Serializable]
internal sealed class PressedHandlerFactory: FSharpFunc<FSharpFunc<object, FSharpFunc<PointerPressedEventArgs, Unit>>,EventHandler<PointerPressedEventArgs>>{
[DebuggerNonUserCode]
internal PressedHandlerFactory(){}
public override EventHandler<PointerPressedEventArgs>Invoke(FSharpFunc<object, FSharpFunc<PointerPressedEventArgs, Unit>>handler){
return new EventHandler<PointerPressedEventArgs>(new PressedForwarder(handler).Forward);}
internal static readonly PressedHandlerFactory Instance=new PressedHandlerFactory();
}
/// <summary>
/// Reads the pointer state relative to Target at the moment of the press. It keeps the event
/// whenever the right button is down, even if other buttons are pressed too.
/// </summary>
[Serializable]
internal sealed class RightButtonFilter: FSharpFunc<PointerPressedEventArgs, bool>{
public Control Target;
[DebuggerNonUserCode]
internal RightButtonFilter(Control target){this.Target=target;}
public override bool Invoke(PointerPressedEventArgs args){
PointerPointProperties properties;




PointerPoint point= args.GetCurrentPoint(Target);
properties=point.Properties;
return properties.IsRightButtonPressed;}
}
/// <summary>
/// Each subscription attaches its own KeyDown handler in the tunnel phase with handled events
/// included. The observer therefore sees the key before bubbling handlers do, even after something
/// marks it handled. The stream never completes and only ends when the subscription is disposed.
/// </summary>
[CompilationArgumentCounts(new int[]{1, 0})]
public static IObservable<KeyEventArgs>KeyDowns(Control control){
return new KeyDownObservable(control);}
[Serializable]
[CompilationMapping(SourceConstructFlags.Closure)]
[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
[SpecialName]
internal sealed class KeyDownForwarder{
public IObserver<KeyEventArgs>Observer;
public KeyDownForwarder(IObserver<KeyEventArgs>observer){Observer=observer;}
internal void OnEvent(object sender, KeyEventArgs args){
Observer.OnNext(args);}
}
[Serializable]
[CompilationMapping(SourceConstructFlags.Closure)]
[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
[SpecialName]
internal sealed partial class KeyDownObservable: IObservable<KeyEventArgs>{
public Control Target;
/// <summary>
/// The disposable from AddDisposableHandler is the subscription itself; disposing it detaches only
/// this observer's handler.
/// </summary>
IDisposable IObservable<KeyEventArgs>.Subscribe(IObserver<KeyEventArgs>observer){




return InteractiveExtensions.AddDisposableHandler(Target, InputElement.KeyDownEvent, new EventHandler<KeyEventArgs>(new KeyDownForwarder(observer).OnEvent), RoutingStrategies.Tunnel, true);}
}
/// <summary>
/// Mirrors KeyDowns for KeyUp: same tunnel routing, handled events included, one handler per
/// subscription.
/// </summary>
[CompilationArgumentCounts(new int[]{1, 0})]
public static IObservable<KeyEventArgs>KeyUps(Control control){
return new KeyUpObservable(control);}
[Serializable]
[CompilationMapping(SourceConstructFlags.Closure)]
[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
[SpecialName]
internal sealed class KeyUpForwarder{
public IObserver<KeyEventArgs>Observer;
public KeyUpForwarder(IObserver<KeyEventArgs>observer){Observer=observer;}
internal void OnEvent(object sender, KeyEventArgs args){
Observer.OnNext(args);}
}
[Serializable]
[CompilationMapping(SourceConstructFlags.Closure)]
[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
[SpecialName]
internal sealed partial class KeyUpObservable: IObservable<KeyEventArgs>{
public Control Target;
IDisposable IObservable<KeyEventArgs>.Subscribe(IObserver<KeyEventArgs>observer){




return InteractiveExtensions.AddDisposableHandler(Target, InputElement.KeyUpEvent, new EventHandler<KeyEventArgs>(new KeyUpForwarder(observer).OnEvent), RoutingStrategies.Tunnel, true);}
}
}
[CompilationMapping(SourceConstructFlags.Module)]
public static class HitTesting{
/// <summary>
/// Takes the pointer position relative to the control and returns the visual at that point as Some
/// only when that visual is itself a Control. No visual, or a visual that is not a Control, gives
/// None (null). No parent is searched for an enclosing Control.
/// </summary>
[CompilationArgumentCounts(new int[]{1, 1})]
public static FSharpOption<Control>HitTest(Control control, PointerEventArgs args){
Point position=args.GetPosition(control);
Visual visual= control.GetVisualAt(position);
if(!LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<Visual>(visual, null)){
Control hit=visual as Control;
if(hit!=null){
Control result=hit;
return FSharpOption<Control>.Some(result);}
return null;}
return null;}
}
}
