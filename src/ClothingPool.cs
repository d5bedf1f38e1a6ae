using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Colours and clothing sprites an avatar can be dressed from. Colours are shared by both
/// genders; sprites come in a set per gender with one list per sprite slot.
/// </summary>
public class ClothingPool : ScriptableObject
{
	[System.Serializable]
	public class GenderClothing
	{
		public Sprite[] Head = new Sprite[0];
		public Sprite[] Body = new Sprite[0];
		public Sprite[] Arms = new Sprite[0];
		public Sprite[] Eyes = new Sprite[0];
		public Sprite[] Nose = new Sprite[0];
		public Sprite[] Mouth = new Sprite[0];
		public Sprite[] HeadTop = new Sprite[0];
		public Sprite[] Hair = new Sprite[0];
		public Sprite[] EyesOverlay = new Sprite[0];
		public Sprite[] FacialHair = new Sprite[0];
		public Sprite[] Shirt = new Sprite[0];
		public Sprite[] ShirtOverlay = new Sprite[0];

		/// <summary>
		/// The sprites for a slot; empty for a colour slot or a slot this set leaves out.
		/// </summary>
		public Sprite[] GetSlotList(ClothingSlot slot)
		{
			Sprite[] list = null;
			switch (slot)
			{
				case ClothingSlot.Head: list = Head; break;
				case ClothingSlot.Body: list = Body; break;
				case ClothingSlot.Arms: list = Arms; break;
				case ClothingSlot.Eyes: list = Eyes; break;
				case ClothingSlot.Nose: list = Nose; break;
				case ClothingSlot.Mouth: list = Mouth; break;
				case ClothingSlot.HeadTop: list = HeadTop; break;
				case ClothingSlot.Hair: list = Hair; break;
				case ClothingSlot.EyesOverlay: list = EyesOverlay; break;
				case ClothingSlot.FacialHair: list = FacialHair; break;
				case ClothingSlot.Shirt: list = Shirt; break;
				case ClothingSlot.ShirtOverlay: list = ShirtOverlay; break;
			}

			return list ?? new Sprite[0];
		}
	}

	public ColorResource[] SkinColors = new ColorResource[0];
	public ColorResource[] HairColors = new ColorResource[0];
	public ColorResource[] ShirtColors = new ColorResource[0];

	public GenderClothing Male = new GenderClothing();
	public GenderClothing Female = new GenderClothing();

	public GenderClothing GetByGender(Gender gender)
	{
		return gender == Gender.Female ? Female : Male;
	}

	/// <summary>
	/// The colours for a colour slot; empty for a sprite slot.
	/// </summary>
	private ColorResource[] GetColorList(ClothingSlot slot)
	{
		ColorResource[] list = null;
		switch (slot)
		{
			case ClothingSlot.SkinColor: list = SkinColors; break;
			case ClothingSlot.HairColor: list = HairColors; break;
			case ClothingSlot.ShirtColor: list = ShirtColors; break;
		}

		return list ?? new ColorResource[0];
	}

	/// <summary>
	/// One colour drawn from that slot across all the pools, or null when they have none. Colours
	/// are not split by gender.
	/// </summary>
	public static ColorResource GetRandomColorSlot(Gender gender, ClothingSlot slot, List<ClothingPool> pools)
	{
		List<ColorResource> all = new List<ColorResource>();
		for (int i = 0; i < pools.Count; i++)
		{
			all.AddRange(pools[i].GetColorList(slot));
		}

		if (all.Count == 0)
		{
			return null;
		}

		return all[Random.Range(0, all.Count)];
	}

	/// <summary>
	/// One sprite drawn from that slot of the gender's sets across all the pools, or null when
	/// they have none.
	/// </summary>
	public static Sprite GetRandomSpriteSlot(Gender gender, ClothingSlot slot, List<ClothingPool> pools)
	{
		List<Sprite> all = new List<Sprite>();
		for (int i = 0; i < pools.Count; i++)
		{
			all.AddRange(pools[i].GetByGender(gender).GetSlotList(slot));
		}

		if (all.Count == 0)
		{
			return null;
		}

		return all[Random.Range(0, all.Count)];
	}
}
