using System;

/// <summary>
/// Listenable interface that designed for making something listenable.
///
/// Event Bus
/// </summary>
/// <typeparam name="TEventKey">Type of the T event key.</typeparam>
public interface IListenable<TEventKey>
{
    EventBroadcaster<TEventKey> Broadcaster { get; }
}

/// <summary>
/// Listenable extensions that can be used.
///
/// If you create an interface for this class make sure that the interface returns another interface "IListenable"
/// Which means that you will get the extension methods opportunity of the selected interface.
///
/// // MISTAKE DO NOT DO COPY THIS!!!!!!!!!!!!!!!!!!!!!!!
/// MISTAKE INTERFACE IMPLEMENTATION TEST:
/// public interface ActualDataSource : IListenableDataSource<ActualDataSource>
/// {
/// }
///
/// 
/// CORRECT INTERFACE IMPLEMENTATION TEST:
/// public interface ActualDataSource : IListenableDataSource<TypeOfAdapterKeyClass>
/// {
/// }
///
/// </summary>
public static class ListenableExtensions
{
    public static void ResetListeners<TEventKey>(this IListenable<TEventKey> instance)
    {
        instance.Broadcaster.ResetListeners();
    }

    public static void AddListener<TEventKey>(this IListenable<TEventKey> instance, TEventKey eventType, Action<TEventKey, object> callBack)
    {
        instance.Broadcaster.AddListener(eventType, callBack);
    }

    public static void RemoveListener<TEventKey>(this IListenable<TEventKey> instance, TEventKey eventType,
        Action<TEventKey, object> callBack)
    {
        instance.Broadcaster.RemoveListener(eventType, callBack);
    }

    public static void FireListeners<TEventKey>(this IListenable<TEventKey> instance, TEventKey eventType, object optionalData = null)
    {
        instance.Broadcaster.FireListeners(eventType, optionalData);
    }
}
