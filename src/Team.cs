/*
 * Holds one team's settings as loaded values: id, packed colour, drivers, garage, forecast span,
 * KERS/DRS flags, name and objectives. It also builds relative URLs for the livery and profile
 * images, and the textures those images are stored in.
 */
using UnityEngine;

public class Team {

    private int id;
    private string name = "Default Team";
	private int color;
    /// <summary>
    /// These defaults survive only through the id-only constructor, which also leaves all three
    /// textures null.
    /// </summary>
    private int objectivePlace = 32;
	private int driver1Id;
    private int driver2Id;
	private int garageNum;
	private int weatherForecastMinutes;
	private bool kersEnabled;
	private bool drsEnabled;
    private int objectiveAmount;

    public Texture2D liveryImage;
    public Texture2D profileImage;
    public Texture2D profileImage2;

    public long liveryTimestamp;

    public Team(int teamId) {
        this.id = teamId;
    }

    public Team(int id, int color,long liveryTimestamp, int driver1Id, int driver2Id, int garageNum,
		int weatherForecastMinutes, bool kersEnabled, bool drsEnabled,string name,int objectivePlace,int objectiveAmount) {
        this.id = id;
        this.color = color;
		this.driver1Id = driver1Id;
        this.driver2Id = driver2Id;
		this.garageNum = garageNum;
		this.weatherForecastMinutes = weatherForecastMinutes;
		this.kersEnabled = kersEnabled;
		this.drsEnabled = drsEnabled;
        this.name = name;
        this.objectivePlace = objectivePlace;
        this.objectiveAmount = objectiveAmount;
        this.liveryTimestamp = liveryTimestamp;

        // The full constructor creates the textures that image data is later loaded into: the
        // livery is 34 by 85, and each profile image is 256 by 256.
        liveryImage = new Texture2D(34, 85, TextureFormat.ARGB32, true, false);
        profileImage = new Texture2D(256, 256, TextureFormat.ARGB32, true, false);
        profileImage2 = new Texture2D(256, 256, TextureFormat.ARGB32, true, false);
    }

    public int getId() {
        return id;
    }

	public int getColor() {
        return color;
    }

    /// <summary>
    /// Reads color as 0xRRGGBB and sets alpha fixed at 255. For example, 0x3366FF gives r 51, g
    /// 102, b 255.
    /// </summary>
    public Color32 getColor32() {
        byte r = (byte)((color >> 16) & 0xFF);
        byte g = (byte)((color >> 8) & 0xFF);
        byte b = (byte)(color & 0xFF);
        return new Color32(r, g, b, 255);
    }

	public int getDriver1Id() {
		return driver1Id;
	}

    public int getDriver2Id()
    {
        return driver2Id;
    }

    public int getGarageNum() {
        return garageNum;
    }

	public int getWeatherForecastMinutes() {
		return weatherForecastMinutes;
	}

	public bool isKersEnabled() {
		return kersEnabled;
	}

	public bool isDrsEnabled() {
		return drsEnabled;
	}

	public bool hasDriver1() {
		return driver1Id != 0;
	}

    public bool hasDriver2()
    {
        return driver2Id != 0;
    }

	public string getName() {
		return name;
	}

    public int getObjectivePlace() {
        return objectivePlace;
    }

    public int getObjectiveAmount() {
        return objectiveAmount;
    }


    /// <summary>
    /// A timestamp of 0 selects the default livery; otherwise the timestamp is added as a query
    /// value, so each new timestamp gives a different URL.
    /// </summary>
    public string getLiveryUrl() {

        if(liveryTimestamp == 0){
            return "livery/defaultt.png";
        }
        return "livery/"+id+"t.png?t="+liveryTimestamp;
    }

    public string getProfileUrl() {
        return "pic/" + id;
    }

    /// <summary>
    /// profileImage is passed through TextureScale.Bilinear at 256 by 256 before its pixels are
    /// copied, because SetPixels32 needs the pixel count to match profileImage2's 256 by 256. The
    /// copy goes to profileImage2, but profileImage is what is returned.
    /// </summary>
    public Texture2D getProfileImage() {
        TextureScale.Bilinear(profileImage, 256, 256);
        profileImage2.SetPixels32(profileImage.GetPixels32());
        return profileImage;
    }
}
