/*
 * Declares the COM dispatch interface through which Bankomat raises DataReceived to its clients.
 */
using System.Runtime.InteropServices;

namespace Briradex.DynamicRetail
{
  [
  GuidAttribute("abe236df-2d88-3079-c002-e8478bce49ff"),
  InterfaceType(ComInterfaceType.InterfaceIsIDispatch),
  ComVisible(true)
  ]
  public interface BankomatEvents
  {
    [
    ComVisible(true),
    DispId(100)]
    void DataReceived();
  }

}
