#pragma warning disable 1591

namespace Common.Droid {
	
	
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.2.2.120")]
	public partial class Resource {

		public partial class Attribute {
			
			static Attribute() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Attribute() {
			}
		}

		public partial class Boolean {
			
			public const int abc_action_bar_embed_tabs = 2130968576;
			
			public const int abc_config_actionMenuItemAllCaps = 2130968577;
			
			public const int config_materialPreferenceIconSpaceReserved = 2130968578;
			
			public const int enable_system_alarm_service_default = 2130968579;
			
			public const int enable_system_foreground_service_default = 2130968580;
			
			public const int enable_system_job_service_default = 2130968581;
			
			public const int is_tablet = 2130968582;
			
			public const int mtrl_btn_textappearance_all_caps = 2130968583;
			
			public const int workmanager_test_configuration = 2130968584;
			
			static Boolean() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Boolean() {
			}
		}
	}
}
#pragma warning restore 1591
