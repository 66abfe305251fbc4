/// <summary>
/// Holds a track's display name with the resource paths of its data and texture image.
/// </summary>
public class TrackOption {
	public string _name = "";
	public string _data_path = "";
	public string _image_path = "";

	public TrackOption(string name, string data_path, string image_path) {
		_name = name;
		_data_path = data_path;
		_image_path = image_path;
	}
}
