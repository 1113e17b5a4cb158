/*
 * Declares a COM-visible interface that COM clients reach only through late-bound IDispatch calls.
 * It carries no code or state, and its members take plain strings, numbers and arrays, handing
 * results back as return values, out or ref parameters.
 */
using System.Runtime.InteropServices;
using stdole;
namespace elbeFen{
/// <summary>
/// Because binding is by DispId alone, each number below is the member's public identity, so
/// renumbering or reusing one breaks compiled clients.
/// </summary>
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
[ComVisible(true)]
public interface _googleMap
{
  [DispId(900)]
  void setLocation(string nlat,string nlon,string nminLat,string nmaxLat,string nminLng,string nmaxLng);
  /// <summary>
  /// A client that omits opacity gets 128, and the object return reaches the client as a VARIANT
  /// whose type it must check.
  /// </summary>
  [DispId(903)]
  object getMap(int nwidth,int nheight,short mapType,short opacity = 128);
  [DispId(904)]
  object getMapLowRes(int nwidth,int nheight,short mapType,short opacity = 128);
  [DispId(905)]
  object getMapWithMarkers(int nwidth,int nheight,short mapType,ref double[] nlon,ref double[] nlat);
  [DispId(906)]
  object getMapWithMarkersExt(int nwidth,int nheight,short mapType,ref string[] nMarkerList,ref double[] nlon,ref double[] nlat);
  [DispId(930)]
  void LatLongToPixel(double latitude,double longitude,double zoom,out double pX,out double pY);
  [DispId(941)]
  bool postcodeToLatLong(string postcode,out double latitude,out double longitude);
  [DispId(942)]
  string LatLongToPostCode(ref double longitude,ref double latitude);
  [DispId(950)]
  double latLongToLSF(double PHI,double LAM,double LAM0,double a,double b,double f0);
  [DispId(951)]
  bool eastNorthToLatLng(double easting,double northing,out double lat,out double lng);
  [DispId(952)]
  bool latLngToEastNorth(double lat,double lng,out double easting,out double northing);
  [DispId(953)]
  bool eastNorthToOsGrid(double easting,double northing,out string gridRef);
  [DispId(954)]
  bool latLngToEastNorthOSTN02(double lat,double lng,out double easting,out double northing);
  [DispId(955)]
  double LongLatToElevation(ref double longitude,ref double latitude);
  [DispId(960)]
  void addMarker(string projectName = "",string imageFile = "");
  [DispId(961)]
  void clearMarkers();
  [DispId(1000)]
  void collectGarbage();
  [DispId(1001)]
  bool hasInternet();
}

}
