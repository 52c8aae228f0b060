/*
 * Records timings and free-text lines in memory, but only while Settings.IsDebugLogEnabled is set,
 * through one lazily created shared instance. Each Start/End pair builds the same label from a
 * format constant and its arguments. The start call keys a running Stopwatch by that label, and
 * the matching end call stops it, removes it and appends a line with the elapsed milliseconds.
 * Read returns a copy of the collected lines and by default empties them. An end call with no
 * matching start, or with a different argument, writes nothing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Common.Models
{
  public class DebugLog
  {
    /// <summary>
    /// Created on first access with ??=, so every caller shares the same pending timers and
    /// collected lines.
    /// </summary>
    public static DebugLog Instance => _instance ??= new DebugLog();

    public void StartPage(Type type)
    {
      _StartTimer(_Name(KeyTimerPageFormat, type));
    }

    public void EndPage(Type type)
    {
      _EndTimer(_Name(KeyTimerPageFormat, type));
    }

    public void StartJsonDeserialization(Type type)
    {
      _StartTimer(_Name(KeyTimerJsonDeserializationFormat, type));
    }

    public void EndJsonDeserialization(Type type)
    {
      _EndTimer(_Name(KeyTimerJsonDeserializationFormat, type));
    }

    public void StartCacheCheck(Type type)
    {
      _StartTimer(_Name(KeyTimerCacheCheckFormat, type));
    }

    public void EndCacheCheck(Type type)
    {
      _EndTimer(_Name(KeyTimerCacheCheckFormat, type));
    }

    /// <summary>
    /// The label contains the value: StartCacheDrop(5) keys "Cache drop (total: 5)", so
    /// EndCacheDrop must pass the same 5 to find that timer.
    /// </summary>
    public void StartCacheDrop(int value)
    {
      _StartTimer(_Name(KeyTimerCacheDropFormat, value));
    }

    public void EndCacheDrop(int value)
    {
      _EndTimer(_Name(KeyTimerCacheDropFormat, value));
    }

    public void StartSqliteCommand(Uri uri, string command)
    {
      _StartTimer(_Name(KeyTimerSqliteCommandFormat, uri, command));
    }

    public void EndSqliteCommand(Uri uri, string command)
    {
      _EndTimer(_Name(KeyTimerSqliteCommandFormat, uri, command));
    }

    public void StartElement(string name)
    {
      _StartTimer(_Name(KeyTimerElementFormat, name));
    }

    public void EndElement(string name)
    {
      _EndTimer(_Name(KeyTimerElementFormat, name));
    }

    public void StartHttp(Uri uri)
    {
      _StartTimer(_Name(KeyTimerHttpFormat, uri));
    }

    public void EndHttp(Uri uri)
    {
      _EndTimer(_Name(KeyTimerHttpFormat, uri));
    }

    public void StartList(Type type)
    {
      _StartTimer(_Name(KeyTimerListFormat, type));
    }

    public void EndList(Type type)
    {
      _EndTimer(_Name(KeyTimerListFormat, type));
    }

    /// <summary>
    /// With no argument in the label, only one connect timer exists at a time, and a second start
    /// restarts it.
    /// </summary>
    public void StartWebsyncConnect()
    {
      _StartTimer(KeyTimerWebsyncConnectFormat);
    }

    public void EndWebsyncConnect()
    {
      _EndTimer(KeyTimerWebsyncConnectFormat);
    }

    public void StartWebsyncDisconnect()
    {
      _StartTimer(KeyTimerWebsyncDisconnectFormat);
    }

    public void EndWebsyncDisconnect()
    {
      _EndTimer(KeyTimerWebsyncDisconnectFormat);
    }

    public void StartGeolocation(Type type)
    {
      _StartTimer(_Name(KeyTimerGeolocationFormat, type));
    }

    public void EndGeolocation(Type type)
    {
      _EndTimer(_Name(KeyTimerGeolocationFormat, type));
    }

    public void StartWebsyncResubscribe(Type type)
    {
      _StartTimer(_Name(KeyTimerWebsyncResubscribeFormat, type));
    }

    public void EndWebsyncResubscribe(Type type)
    {
      _EndTimer(_Name(KeyTimerWebsyncResubscribeFormat, type));
    }

    public void Clear()
    {
      // When logging is disabled this returns early, so lines gathered before it was disabled stay
      // in the list.
      if (!Settings.IsDebugLogEnabled)
        return;

      var notEmpty = _data.Any();

      if (!notEmpty)
        return;

      _data.Clear();
    }

    public List<string> Read(bool destroy = true)
    {
      // Returns null when logging is disabled, so callers must check the result before iterating
      // it.
      if (!Settings.IsDebugLogEnabled)
        return default(List<string>);

      // A separate list is returned so that the Clear call below does not empty what the caller
      // receives.
      var copy = new List<string>();

      copy.AddRange(_data);

      if (destroy)
        Clear();

      return copy;
    }

    /// <summary>
    /// The label is the name followed by the sender's full type name, e.g. "Constructor (Foo.Bar)".
    /// End must be given a sender of the same type and the same name.
    /// </summary>
    public void Start(object sender, string name = KeyConstructor)
    {
      _StartTimer(_Name(sender.GetType(), name));
    }

    public void End(object sender, string name = KeyConstructor)
    {
      _EndTimer(_Name(sender.GetType(), name));
    }

    private void _StartTimer(string block)
    {
      if (!Settings.IsDebugLogEnabled)
        return;

      // Starting a label that is already running discards the old stopwatch and times again from
      // zero.
      if (_stopwatch.ContainsKey(block))
        _stopwatch.Remove(block);

      // Once more than 100 timers are pending, all of them are dropped, and their later End calls
      // log nothing.
      if (_stopwatch.Count > 100)
        _stopwatch.Clear();

      _stopwatch.Add(block, Stopwatch.StartNew());
    }

    private void _EndTimer(string block)
    {
      if (!Settings.IsDebugLogEnabled)
        return;

      // An End with no running timer for this label is ignored.
      if (!_stopwatch.ContainsKey(block))
        return;

      var e = _stopwatch[block];
      e.Stop();

      var time = e.ElapsedMilliseconds;

      _stopwatch.Remove(block);

      // The placeholders are swapped against the argument order: 42 ms for "HTTP request (x)"
      // gives "[# 42 ms #] HTTP request (x)".
      _Write("[# {1} ms #] {0}", block, time);
    }

    public void Write(string format, params object[] args)
    {
      _Write(format, args);
    }

    private void _Write(string format, params object[] args)
    {
      if (!Settings.IsDebugLogEnabled)
        return;

      // Formatting happens here, so a format passed to Write must only reference indexes that
      // exist in args, or string.Format throws.
      _data.Add(string.Format(format, args));
    }

    /// <summary>
    /// Also receives int and string arguments, since no narrower overload accepts them.
    /// </summary>
    private static string _Name(string format, object value)
    {
      return string.Format(format, value);
    }

    private static string _Name(string format, Uri uri)
    {
      return string.Format(format, uri);
    }

    private static string _Name(string format, Uri uri, string value)
    {
      return string.Format(format, uri, value);
    }

    /// <summary>
    /// Chosen over the object overload for Type arguments, and inserts the namespace-qualified
    /// FullName.
    /// </summary>
    private static string _Name(string format, Type type)
    {
      return string.Format(format, type.FullName);
    }

    private static string _Name(Type type, string name)
    {
      return name + " (" + type.FullName + ")";
    }

    private readonly List<string> _data = new List<string>();
    private readonly Dictionary<string, Stopwatch> _stopwatch = new Dictionary<string, Stopwatch>();
    private static DebugLog _instance;

    /// <summary>
    /// The placeholder count in each format must match the arguments its _Name overload supplies.
    /// The Websync connect and disconnect constants are used as labels without formatting.
    /// </summary>
    private const string
      KeyConstructor = "Constructor",
      KeyTimerPageFormat = "Page loaded ({0})",
      KeyTimerWebsyncResubscribeFormat = "Websync resubscribe ({0})",
      KeyTimerGeolocationFormat = "Geolocation detect ({0})",
      KeyTimerWebsyncConnectFormat = "Websync connect",
      KeyTimerWebsyncDisconnectFormat = "Websync disconnect",
      KeyTimerListFormat = "List generation ({0})",
      KeyTimerElementFormat = "Element render ({0})",
      KeyTimerHttpFormat = "HTTP request ({0})",
      KeyTimerCacheCheckFormat = "Cache check ({0})",
      KeyTimerCacheDropFormat = "Cache drop (total: {0})",
      KeyTimerSqliteCommandFormat = "Sqlite command ({0}, {1})",
      KeyTimerJsonDeserializationFormat = "JSON deserialization ({0})";
  }
}
