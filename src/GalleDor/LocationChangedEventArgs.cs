/*
 * Carries a GpsPosition as the read-only payload of a location-change event.
 */
using System;

namespace GalleDor
{
	public class LocationChangedEventArgs : EventArgs
	{

		private GpsPosition position;

		public LocationChangedEventArgs(GpsPosition position)
		{
			this.position = position;
		}

		public GpsPosition Position
		{
			get
			{
				return position;
			}
		}
	}
}
