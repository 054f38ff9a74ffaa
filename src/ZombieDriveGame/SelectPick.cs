using UnityEngine;

namespace ZombieDriveGame
{
	/// <summary>
	/// Shows one of its children, the chosen variant, and hides the others.
	/// </summary>
	public class SelectPick : MonoBehaviour
	{
		public int _SelectedIndex;

		public void Select(int index)
		{
			_SelectedIndex = index;
			for(int i = 0; i < transform.childCount; i++)
			{
				transform.GetChild(i).gameObject.SetActive(i == index);
			}
		}
	}
}
