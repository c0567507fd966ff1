/*
 * Declares internal, serializable data-carrier classes with public auto-properties and no
 * behaviour; the only logic is the default message set in the SyncComObject constructor.
 */
using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.Net.Sockets;

namespace DotNetRemoting
{
  #region Complex Types
  /// <summary>
  /// Marked serializable so the runtime serializer can write a whole instance, but every item put
  /// in SomeArrayList must itself be serializable or serializing the object fails.
  /// </summary>
  [Serializable]
  class ComplexObject
  {
        [SuppressMessage(
        "Microsoft.Usage",
        "CA2227:CollectionPropertiesShouldBeReadOnly",
        Justification = "This object is being used as intermediate type for serializing and deserializing objects. So the type is not known and is being created/assigned by the deserilaization code")]
    public ArrayList SomeArrayList { get;  set;}
    public string SomeString { get;  set;}
    public DateTime SomeDateTime { get;  set;}
    public Int32 SomeInt32 { get;  set;}
  }

  [Serializable]
  class SyncComObject
  {
    public bool WithExecution { get; set; }
    public Command Command { get; set; }
    public int ClientId { get; set; }
    public string CodeMessage { get; set; }
    public string Message { get; set; }
    /// <summary>
    /// InObject, OutObject and Tag are typed object, so they accept any value, yet each assigned
    /// value must be serializable for the instance to serialize.
    /// </summary>
    public object InObject { get; set; }
    public object OutObject { get; set; }
    public object Tag { get; set; }

    /// <summary>
    /// Message starts as "not set" rather than null, so a receiver reading an instance whose sender
    /// never assigned it gets that text instead of null.
    /// </summary>
    public SyncComObject() { Message = "not set"; }
  }

  [Serializable]
  class RpcObject
  {
        public int CommandId { get;  set;}
        public string MethodName { get;  set;}
        public string ClassName { get;  set;}
        [SuppressMessage(
        "Microsoft.Usage", 
        "CA2227:CollectionPropertiesShouldBeReadOnly", 
        Justification = "This object is being used as intermediate type for serializing and deserializing objects. So the type is not known and is being created/assigned by the deserilaization code")]
        [SuppressMessage(
        "Microsoft.Performance",
        "CA1819:PropertiesShouldNotReturnArrays",
        Justification = "This object is being used as intermediate type for serializing and deserializing objects, "
        + "the buffer must be used according to this.")]
        public object[] Arguments { get; set;}
        /// <summary>
        /// Like the other object-typed members in these classes, OutObject and each element of
        /// Arguments must be serializable.
        /// </summary>
        public object OutObject { get; set;}
  }

  [Serializable]
  class ConnectionAliveObject
  {
    public string CodeMessage { get; set; }
    public object Tag { get; set; }
  }

  [Serializable]
  class GenericObject
  {
    public string Mess { get; set; }
    public object Obj { get; set; }
    public int Id { get; set; }
    public int Port { get; set; }
  }
  #endregion
}
