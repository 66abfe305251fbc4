/*
 * Describes current conditions and a forecast as WeatherSummary records. The forecast takes the
 * supplied summary only with a probability that falls as the forecast reaches further ahead;
 * otherwise it repeats the current summary.
 */
using UnityEngine;
using System;

/// <summary>
/// The six-argument constructor leaves description, trackWetness and weatherType at their initial
/// values.
/// </summary>
[Serializable]
public class WeatherSummary
{
	public string description = "";
	public float temperatureC;
	public float windDirection;
	public float windSpeedKph;
	public string icon;
	public int cloudType;
	public float cloudDensity;
	public float trackWetness;
	public WeatherType weatherType;

	public WeatherSummary()
	{}

	public WeatherSummary(float temperatureC, float windDirection, float windSpeedKph, string weatherIcon, int cloudType, float cloudDensity)
	{
		this.temperatureC = temperatureC;
		this.windDirection = windDirection;
		this.windSpeedKph = windSpeedKph;
		this.icon = weatherIcon;
		this.cloudType = cloudType;
		this.cloudDensity = cloudDensity;
	}

	public void setTrackWetness(float wetness)
	{
		trackWetness = wetness;
	}
}

public class Weather
{
	int forecastMinutes = 0;
	WeatherSummary current = new WeatherSummary();
	WeatherSummary forecast = new WeatherSummary();

	public Weather()
	{}

	public void setForecastMinutes(int minutes)
	{
		// Clamps to the range 0 through 5, so -2 becomes 0 and 9 becomes 5.
		minutes = (minutes < 0) ? 0 : minutes;
		minutes = (minutes > 5) ? 5 : minutes;

		forecastMinutes = minutes;
	}

	public int getForecastMinutes()
	{
		return forecastMinutes;
	}

	public void setCurrentWeatherSummary(WeatherSummary summary)
	{
		current = summary;
	}
	
	public void setCurrentWeatherSummary(float temperatureC, float windDirection, float windSpeedKph, string icon, int cloudType, float cloudDensity)
	{
		setCurrentWeatherSummary(new WeatherSummary(temperatureC, windDirection, windSpeedKph, icon, cloudType, cloudDensity));
	}

	public WeatherSummary getCurrentWeatherSummary()
	{
		return current;
	}

	public void setTrackWetness(float wetness)
	{
		// Writes into the current summary object. A forecast that fell back to that same object
		// shows the new wetness too.
		current.setTrackWetness(wetness);
	}

	/// <summary>
	/// With minutes clamped to 0 through 5, the result runs from 1.0 down to 0.5; 3 minutes gives
	/// 0.7.
	/// </summary>
	public double getForecastProbability()
	{
		return 1.0 - 0.1*forecastMinutes;
	}

	/// <summary>
	/// At 3 minutes, a draw of 0.4 keeps the new summary, while a draw of 0.8 makes the forecast
	/// the current summary object itself. Set current first, since the fallback uses whatever
	/// current holds at this call.
	/// </summary>
	public void setForecastWeatherSummary(WeatherSummary summary)
	{
		WeatherSummary currentForecast = current;
		double draw = UnityEngine.Random.value;
		
		if (draw < getForecastProbability())
		{
			currentForecast = summary;
		}
		
		forecast = currentForecast;
	}


	public void setForecastWeatherSummary(float temperatureC, float windDirection, float windSpeedKph, string icon, int cloudType, float cloudDensity)
	{
		setForecastWeatherSummary(new WeatherSummary(temperatureC, windDirection, windSpeedKph, icon, cloudType, cloudDensity));
	}
	
	public WeatherSummary getForecastWeatherSummary()
	{
		return forecast;
	}
}
