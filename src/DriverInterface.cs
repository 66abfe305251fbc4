using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The panel of one of the local manager's two drivers: push level, boost and the driver picture.
/// id is the driver and carId the car, which setCar fills; both 0 and -1 mean not set, as in
/// StrategyInterface. Its orders go out through DriverRelay.
/// </summary>
public class DriverInterface : MonoBehaviour
{
    public int id;
    public int carId;

    /// <summary>
    /// Set when the panels are loaded, so that the next frame shows the car's push level.
    /// </summary>
    public bool pushUpdate;

    public Slider[] pushPanel;
    public Image[] boostAmount;
    public Image driverImage;

    void Update()
    {
        if (pushUpdate)
        {
            pushUpdate = false;
            updatePush();
        }
    }

    public bool isSet()
    {
        return carId != -1 && carId != 0;
    }

    public bool isIdSet()
    {
        return id != -1 && id != 0;
    }

    public void setCar(int carId)
    {
        this.carId = carId;
        updatePush();
    }

    /// <summary>
    /// The camera follows this driver's car.
    /// </summary>
    public void setFollow()
    {
        GameDirector.gameDirector.viewerManager.followDriverNumber(id);
    }

    /// <summary>
    /// The panel is shown while a car is set and hidden otherwise.
    /// </summary>
    public void show()
    {
        if (isSet())
        {
            RenderActive.ShowUpdate(gameObject);
        }
        else
        {
            RenderActive.HideUpdate(gameObject);
        }
    }

    /// <summary>
    /// The push panels run 0..5 and show the car's push amount of 0..1; for example 0.6 shows 3.
    /// </summary>
    public void updatePush()
    {
        Car car = getCar();
        if (car == null)
        {
            return;
        }
        foreach (Slider slider in pushPanel)
        {
            slider.value = car.pushAmount * 5;
        }
    }

    public void updateDriverImagePanel()
    {
        Car car = getCar();
        if (car == null || driverImage == null)
        {
            return;
        }
        Texture2D picture = car.getTeam().getProfileImage();
        driverImage.sprite = Sprite.Create(picture, new Rect(0, 0, picture.width, picture.height), new Vector2(0.5f, 0.5f));
    }

    /// <summary>
    /// The second driver's panel goes beside the first one, or below it on a portrait screen.
    /// </summary>
    public void setDriver2(bool beside)
    {
        RectTransform panel = (RectTransform)transform;
        panel.anchoredPosition = beside ? new Vector2(panel.rect.width, 0) : new Vector2(0, -panel.rect.height);
    }

    private Car getCar()
    {
        Track track = GameDirector.gameDirector.viewerManager.track_object.m_track;
        return track.hasCar(carId) ? track.getCar(carId) : null;
    }
}
