#pragma warning disable 1591

namespace sollaza.Droid {
	
	
	#region Base
	
	public partial class Resource {

		public partial class Style {
			static Style() {
				Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			private Style() {
			}
		}
	}
	#endregion BASE
}
#pragma warning restore 1591
