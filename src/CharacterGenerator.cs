/*
 * Drives a character-creation screen. It keeps one index for each choice: archetype, gender, the
 * colors and every sprite slot. Those indices change through random rolls or through previous/next
 * buttons, and each change ends in UpdateClothes, which folds the indices back into range and
 * refills one shared outfit that is handed to the renderer. All options come from the selected
 * archetype's clothing pool, and sprite slots are also filtered by gender, so the archetype and
 * gender indices must be valid before any other index is resolved. Names are drawn from the
 * archetype's name lists and shown on an optional label.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharacterGenerator : MonoBehaviour
{
    public AvatarArchetype[] Archetypes;
    public AvatarOutfitRenderer OutfitRenderer;

    public Text LblName;


    // Generator state
    private int ArchitypeIndex;
    private int GenderIndex;
    private int SkinColorIndex;
    private int HairColorIndex;
    private int ShirtColorIndex;

    /// <summary>
    /// Slot indices are kept when the archetype or gender changes; they are only brought back into
    /// range when GetClothingSlotByIndex resolves them against the new list.
    /// </summary>
    private int HeadIndex, BodyIndex, ArmsIndex, EyesIndex, NoseIndex, MouthIndex, HeadTopIndex;
    private int HairIndex, EyesOverlayIndex, FacialHairIndex, ShirtIndex, ShirtOverlayIndex;

    private AvatarArchetype selectedArchetype;

    /// <summary>
    /// Order matters here: GenderIndex 0 is Male, so the default character is male.
    /// </summary>
    private Gender[] genders = new Gender[]
    {
        Gender.Male, Gender.Female
    };

    /// <summary>
    /// A single outfit instance is refilled on every UpdateClothes call and passed to the renderer
    /// again.
    /// </summary>
    AvatarOutfit outfit = new AvatarOutfit();

    void Awake()
    {
        // Builds the starting look from the default zero indices, which needs at least one
        // archetype and an assigned OutfitRenderer.
        UpdateClothes();
    }

    public void Randomize()
    {
        // The archetype is picked first because GenerateName and RandomIndex read
        // selectedArchetype; the int overload of Random.Range excludes its upper bound, so the
        // result is a valid index.
        ArchitypeIndex = Random.Range(0, Archetypes.Length);
        selectedArchetype = Archetypes[ArchitypeIndex];
        GenderIndex = Random.Range(0, genders.Length);
        var gender = genders[GenderIndex];


        string nameFirst, nameLast;
        GenerateName(gender, out nameFirst, out nameLast);
        // The label is optional; a name is generated either way.
        if (LblName != null)
            LblName.text = nameFirst + " " + nameLast;

        ClothingPool pool = selectedArchetype.Clothing;

        // Colors come from the archetype's whole pool, not from a per-gender list.
        SkinColorIndex = Random.Range(0, pool.SkinColors.Length);
        HairColorIndex = Random.Range(0, pool.HairColors.Length);
        ShirtColorIndex = Random.Range(0, pool.ShirtColors.Length);

        // Each slot index is drawn from this archetype's list for the chosen gender, so it is
        // already in range when UpdateClothes resolves it.
        HeadIndex = RandomIndex(gender, ClothingSlot.Head);
        BodyIndex = RandomIndex(gender, ClothingSlot.Body);
        ArmsIndex = RandomIndex(gender, ClothingSlot.Arms);
        EyesIndex = RandomIndex(gender, ClothingSlot.Eyes);
        NoseIndex = RandomIndex(gender, ClothingSlot.Nose);
        MouthIndex = RandomIndex(gender, ClothingSlot.Mouth);
        HeadTopIndex = RandomIndex(gender, ClothingSlot.HeadTop);
        HairIndex = RandomIndex(gender, ClothingSlot.Hair);
        EyesOverlayIndex = RandomIndex(gender, ClothingSlot.EyesOverlay);
        FacialHairIndex = RandomIndex(gender, ClothingSlot.FacialHair);
        ShirtIndex = RandomIndex(gender, ClothingSlot.Shirt);
        ShirtOverlayIndex = RandomIndex(gender, ClothingSlot.ShirtOverlay);

        UpdateClothes();
    }

    public void Save()
    {
      

    }

    /// <summary>
    /// Depends on selectedArchetype being set before the call; the result lies in 0..list.Length-1.
    /// </summary>
    int RandomIndex(Gender gender, ClothingSlot slot)
    {
        var list = selectedArchetype.Clothing.GetByGender(gender).GetSlotList(slot);
        return Random.Range(0, list.Length);
    }

    /// <summary>
    /// Folds an index that stepped outside 0..max back inside: below zero becomes max, above max
    /// becomes 0. With max 4, an index of -1 gives 4 and 5 gives 0. A value far past the end, such
    /// as 9 after switching to a shorter list, also lands on 0.
    /// </summary>
    void WrapIndex(ref int index, int max)
    {
        if (index < 0)
            index = max;

        if (index > max)
            index = 0;
    }

    /// <summary>
    /// Any gender other than Male takes its first name from FemaleNames, and the last name is drawn
    /// separately from the shared LastNames list; both lists must be non-empty.
    /// </summary>
    public void GenerateName(Gender gender, out string firstName, out string lastName)
    {
        var first = gender == Gender.Male
            ? selectedArchetype.Names.MaleNames
            : selectedArchetype.Names.FemaleNames;

        int NameIndex = Random.Range(0, first.Length);
        firstName = first[NameIndex];

        NameIndex = Random.Range(0, selectedArchetype.Names.LastNames.Length);
        lastName = selectedArchetype.Names.LastNames[NameIndex];
    }

    public void UpdateClothes()
    {
        // Re-reads the archetype from its index because the archetype buttons change only
        // ArchitypeIndex. This index and GenderIndex are not wrapped here, so callers must keep
        // them in range.
        selectedArchetype = Archetypes[ArchitypeIndex];

        // Color buttons only step their index, and the wrapping happens here against the current
        // archetype's arrays. Those arrays must be non-empty because they are indexed right after.
        WrapIndex(ref SkinColorIndex, selectedArchetype.Clothing.SkinColors.Length - 1);
        WrapIndex(ref HairColorIndex, selectedArchetype.Clothing.HairColors.Length - 1);
        WrapIndex(ref ShirtColorIndex, selectedArchetype.Clothing.ShirtColors.Length - 1);

        var gender = genders[GenderIndex];

        outfit.SkinColor = selectedArchetype.Clothing.SkinColors[SkinColorIndex];
        outfit.HairColor = selectedArchetype.Clothing.HairColors[HairColorIndex];
        outfit.ShirtColor = selectedArchetype.Clothing.ShirtColors[ShirtColorIndex];
        // Each call wraps the slot's field through ref, so the stored index stays valid for the
        // next button press.
        outfit.Head = GetClothingSlotByIndex(gender, ClothingSlot.Head, ref HeadIndex);
        outfit.Body = GetClothingSlotByIndex(gender, ClothingSlot.Body, ref BodyIndex);
        outfit.Arms = GetClothingSlotByIndex(gender, ClothingSlot.Arms, ref ArmsIndex);
        outfit.Eyes = GetClothingSlotByIndex(gender, ClothingSlot.Eyes, ref EyesIndex);
        outfit.Nose = GetClothingSlotByIndex(gender, ClothingSlot.Nose, ref NoseIndex);
        outfit.Mouth = GetClothingSlotByIndex(gender, ClothingSlot.Mouth, ref MouthIndex);
        outfit.HeadTop = GetClothingSlotByIndex(gender, ClothingSlot.HeadTop, ref HeadTopIndex);
        outfit.Hair = GetClothingSlotByIndex(gender, ClothingSlot.Hair, ref HairIndex);
        outfit.EyesOverlay = GetClothingSlotByIndex(gender, ClothingSlot.EyesOverlay, ref EyesOverlayIndex);
        outfit.FacialHair = GetClothingSlotByIndex(gender, ClothingSlot.FacialHair, ref FacialHairIndex);
        outfit.Shirt = GetClothingSlotByIndex(gender, ClothingSlot.Shirt, ref ShirtIndex);
        outfit.ShirtOverlay = GetClothingSlotByIndex(gender, ClothingSlot.ShirtOverlay, ref ShirtOverlayIndex);

        OutfitRenderer.SetOutfit(outfit);
    }

    public Sprite GetClothingSlotByIndex(Gender gender, ClothingSlot slot, ref int index)
    {
        var clothes = selectedArchetype.Clothing;
        var list = clothes.GetByGender(gender).GetSlotList(slot);

        // An empty slot list gives no sprite and leaves the stored index unchanged.
        if (list.Length == 0)
            return null;

        WrapIndex(ref index, list.Length - 1);
        return list[index];
    }

    #region "Buttons"

    /// <summary>
    /// Archetype and gender buttons wrap before calling UpdateClothes because it indexes Archetypes
    /// and genders directly.
    /// </summary>
    public void PrevArchitype()
    {
        ArchitypeIndex--;
        WrapIndex(ref ArchitypeIndex, Archetypes.Length - 1);
        UpdateClothes();
    }

    public void NextArchitype()
    {
        ArchitypeIndex++;
        WrapIndex(ref ArchitypeIndex, Archetypes.Length - 1);
        UpdateClothes();
    }

    public void PrevGender()
    {
        GenderIndex--;
        WrapIndex(ref GenderIndex, genders.Length - 1);
        UpdateClothes();
    }

    public void NextGender()
    {
        GenderIndex++;
        WrapIndex(ref GenderIndex, genders.Length - 1);
        UpdateClothes();
    }

    /// <summary>
    /// Color and part buttons step freely; UpdateClothes wraps the value, so Prev at index 0
    /// selects the last entry.
    /// </summary>
    public void PrevHairColor()
    {
        HairColorIndex--;
        UpdateClothes();
    }

    public void NextHairColor()
    {
        HairColorIndex++;
        UpdateClothes();
    }

    public void PrevSkinColor()
    {
        SkinColorIndex--;
        UpdateClothes();
    }

    public void NextSkinColor()
    {
        SkinColorIndex++;
        UpdateClothes();
    }

    public void PrevHead()
    {
        HeadIndex--;
        UpdateClothes();
    }

    public void NextHead()
    {
        HeadIndex++;
        UpdateClothes();
    }

    public void PrevBody()
    {
        BodyIndex--;
        UpdateClothes();
    }

    public void NextBody()
    {
        BodyIndex++;
        UpdateClothes();
    }

    public void PrevArms()
    {
        ArmsIndex--;
        UpdateClothes();
    }

    public void NextArms()
    {
        ArmsIndex++;
        UpdateClothes();
    }

    public void PrevEyes()
    {
        EyesIndex--;
        UpdateClothes();
    }

    public void NextEyes()
    {
        EyesIndex++;
        UpdateClothes();
    }

    public void PrevNose()
    {
        NoseIndex--;
        UpdateClothes();
    }

    public void NextNose()
    {
        NoseIndex++;
        UpdateClothes();
    }

    public void PrevMouth()
    {
        MouthIndex--;
        UpdateClothes();
    }

    public void NextMouth()
    {
        MouthIndex++;
        UpdateClothes();
    }

    public void PrevHeadTop()
    {
        HeadTopIndex--;
        UpdateClothes();
    }

    public void NextHeadTop()
    {
        HeadTopIndex++;
        UpdateClothes();
    }

    public void PrevHair()
    {
        HairIndex--;
        UpdateClothes();
    }

    public void NextHair()
    {
        HairIndex++;
        UpdateClothes();
    }

    public void PrevEyesOverlay()
    {
        EyesOverlayIndex--;
        UpdateClothes();
    }

    public void NextEyesOverlay()
    {
        EyesOverlayIndex++;
        UpdateClothes();
    }

    public void PrevFacialHair()
    {
        FacialHairIndex--;
        UpdateClothes();
    }

    public void NextFacialHair()
    {
        FacialHairIndex++;
        UpdateClothes();
    }

    public void PrevShirt()
    {
        ShirtIndex--;
        UpdateClothes();
    }

    public void NextShirt()
    {
        ShirtIndex++;
        UpdateClothes();
    }

    public void PrevShirtColor()
    {
        ShirtColorIndex--;
        UpdateClothes();
    }

    public void NextShirtColor()
    {
        ShirtColorIndex++;
        UpdateClothes();
    }

    public void PrevShirtOverlay()
    {
        ShirtOverlayIndex--;
        UpdateClothes();
    }

    public void NextShirtOverlay()
    {
        ShirtOverlayIndex++;
        UpdateClothes();
    }

    #endregion

}
