namespace ZombieDriveGame
{
	/// <summary>
	/// Shows one of its children picked at random; a touch effect with SelectPick shows the same.
	/// </summary>
	public class RandomPick : SelectPick
	{
		void Awake()
		{
			Select(UnityEngine.Random.Range(0, transform.childCount));
		}
	}
}
