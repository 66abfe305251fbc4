/// <summary>
/// Each value is its letter's character code, so a char casts straight to it.
/// </summary>
public enum WeatherType
{
      Clear = 'C',
      Overcast = 'O',
      LightRain = 'L',
      Rainy = 'R',
      HeavyRain = 'H'
}
