// Part of the Unity engine stand-in: a component that can be switched on and off.
namespace UnityEngine
{
	public class Behaviour : Component
	{
		private bool isEnabled = true;

		internal override bool Enabled { get { return isEnabled; } }

		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled == value)
					return;
				isEnabled = value;
				Engine.Sync(this);
			}
		}
	}
}
