// Stand-in for the device-atlas plug-in: the folder name of this device's art.
public class retinaProAtlasController {
	public static string realDeviceName = "hd";
}
