/*
 * Debug panel of five sliders tied to the rider's physics blends. On the first Update it finds the
 * CharacterLookup singleton and copies the current blends into the sliders. Each slider callback
 * then passes its value to setBlend and saves all five blend values. The callbacks read c, so they
 * depend on c already being set.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MIVATOR
{
	public class DEBUGPrefsEditor : MonoBehaviour
	{
		public CharacterLookup c;

		public Slider stop;
		public Slider go;
		public Slider lean;
		public Slider spin;
		public Slider jump;
		private UserPrefs.UserPrefsData userPrefsData;

		// Update is called once per frame
		public void Update()
		{
			// A c assigned in the Inspector skips this step, so the sliders keep whatever values
			// they already hold.
			if( c == null )	// once
			{
				c = UnitySingleton<CharacterLookup>.Instance;
				stop.value = c.Phys.Stop.blend;
				go.value = c.Phys.Go.blend;
				lean.value = c.Phys.Lean.blend;
				spin.value = c.Phys.Spin.blend;
				jump.value = c.Phys.Jump.blend;
			}
		}
		/// <summary>
		/// Keeps the five blends under "PhysicsPrefs", where the rider loads them from.
		/// </summary>
		void save()
		{
			UserPrefs.Save( "PhysicsPrefs", new PhysicsPrefs.PhysicsPrefsData { stop = c.Phys.Stop.blend, go = c.Phys.Go.blend, lean = c.Phys.Lean.blend, spin = c.Phys.Spin.blend, jump = c.Phys.Jump.blend } );
		}
		public void OnChangeStop( Slider slider )
		{
			c.Phys.Stop.setBlend( slider.value );
			save();
		}
		public void OnChangeGo( Slider slider )
		{
			c.Phys.Go.setBlend( slider.value );
			save();
		}
		public void OnChangeLean( Slider slider )
		{
			c.Phys.Lean.setBlend( slider.value );
			save();
		}
		public void OnChangeSpin( Slider slider )
		{
			c.Phys.Spin.setBlend( slider.value );
			save();
		}
		public void OnChangeJump( Slider slider )
		{
			c.Phys.Jump.setBlend( slider.value );
			save();
		}
	}
}
