/*
 * Enumerates the game pad buttons: four directions, lettered buttons, LS and RS.
 */
namespace RXEngine
{
	public enum RXGamePadButton
	{
		Up,
		Down,
		Left,
		Right,
		A,
		B,
		C,
		X,
		Y,
		Z,
		LS,
		RS
	}
}
