/*
 * Keeps chosen armour set and weapon indices for one UnitLook, fed by UI slider callbacks, and
 * redraws the look through UnitLookAssigner with a UnitLookDatabase. The weapon and helmet setters
 * write straight into unitLook, but the armour set is only stored until SetLook applies it.
 * Changes become visible only when Render runs.
 */
using UnityEngine;
using UnityEngine.UI;
public class UnitEditor : MonoBehaviour
{
	public UnitLookAssigner unitLookAssigner;
	public int ArmorSet;
	public int Weapon;
	public int Helmet;
	public UnitLookDatabase unitLookDatabase;
	public UnitLook unitLook;

	public void SetLook( )
	{
		// Weapon is written after the armour set, so the stored weapon is what remains in both
		// weapon slots whatever values the set call leaves there.
		unitLook.SetArmorSet(ArmorSet);
		unitLook.Weapon1H = Weapon;
		unitLook.Weapon2H = Weapon;		
		Render();
	}

	public void Render()
	{
		Debug.Log(unitLook.ToString());
		unitLookAssigner.AssignLook(unitLook,unitLookDatabase);
	}

	public void SetArmorSet(Slider ArmorSetSlider)
	{
		// The cast truncates the slider's float value, e.g. 2.7 becomes 2.
		SetArmorSet((int)ArmorSetSlider.value);
	}

	public void SetArmorSet(int ArmorSet)
	{
		this.ArmorSet = ArmorSet;
	}

	public void SetWeapon(Slider WeaponSlider)
	{
		SetWeapon((int)WeaponSlider.value);
	}

	public void SetWeapon(int Weapon)
	{
		// SetLook reads it, so the chosen weapon stays when the armour set changes.
		this.Weapon = Weapon;
		unitLook.Weapon1H = Weapon;
		unitLook.Weapon2H = Weapon;
	}

	public void SetHelmet(Slider HelmetSlider)
	{
		SetHelmet((int)HelmetSlider.value);
	}

	public void SetHelmet(int Helmet)
	{
		unitLook.Helmet = Helmet;
	}

	public void IncSlider(Slider Slider)
	{
		// Unity clamps a slider's value to its range, so at either end the step changes nothing,
		// but Render still runs.
		Slider.value += 1.0f;
		Render();
	}

	public void DecSlider(Slider Slider)
	{
		Slider.value -= 1.0f;
		Render();
	}

	public void Random()
	{
		// Integer Range excludes its upper bound, so each part gets -1 to 69; the two weapon slots
		// are drawn independently, unlike SetWeapon, and the Weapon and ArmorSet fields keep their
		// old values.
		unitLook.ArmL = UnityEngine.Random.Range(-1, 70);
		unitLook.ArmR = UnityEngine.Random.Range(-1, 70);
		unitLook.Arrow = UnityEngine.Random.Range(-1, 70);
		unitLook.Back = UnityEngine.Random.Range(-1, 70);
		unitLook.Cape = UnityEngine.Random.Range(-1, 70);
		unitLook.ForearmL = UnityEngine.Random.Range(-1, 70);
		unitLook.ForearmR = UnityEngine.Random.Range(-1, 70);
		unitLook.Hair = UnityEngine.Random.Range(-1, 70);
		unitLook.HandL = UnityEngine.Random.Range(-1, 70);
		unitLook.HandR = UnityEngine.Random.Range(-1, 70);
		unitLook.Helmet = UnityEngine.Random.Range(-1, 70);
		unitLook.Leg = UnityEngine.Random.Range(-1, 70);
		unitLook.Limb = UnityEngine.Random.Range(-1, 70);
		unitLook.Pelvis = UnityEngine.Random.Range(-1, 70);
		unitLook.Riser = UnityEngine.Random.Range(-1, 70);
		unitLook.Shield = UnityEngine.Random.Range(-1, 70);
		unitLook.Shin = UnityEngine.Random.Range(-1, 70);
		unitLook.Torso = UnityEngine.Random.Range(-1, 70);
		unitLook.Weapon1H = UnityEngine.Random.Range(-1, 70);
		unitLook.Weapon2H = UnityEngine.Random.Range(-1, 70);
		Render();
	}

}
