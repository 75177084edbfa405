/*
 * Unit choices: meters, or degrees alone, with minutes, or with seconds.
 */
namespace KooFind
{
	public enum Einheit : int
	{
		Meter = 0,
		Grad = 1,
		GradMin = 2,
		GradMinSek = 3,
	}
}
