/*
 * Names the message types used by the Network namespace, binding each to a fixed integer code so
 * that a name and its number convert to each other by a cast.
 */
using System.Runtime.InteropServices;  // for Marshalling

namespace Network
{
	/// <summary>
	/// Every member has an explicit value, so adding, removing or reordering members leaves the
	/// other codes unchanged; an int with no member, such as 59, still casts to message but matches
	/// no name.
	/// </summary>
	public enum message
	{
		POSITION_MESSAGE	=  1,
		TEAM_INIT		  	=  2,
		DRIVER_INIT		  	=  3,
		DRIVER_MODE		  	=  4,
		TRACK_INIT		  	=  5,
		KEEP_ALIVE		  	=  6,
		RACE_STATE		  	=  7,
		CAR_POSITION		    =  8,
		MANAGER_INIT	  	    =  9,
		RACE_START_TIME		=  10,
		DRIVER_PUSH		    =  11,
		LAP_NUMBER     	    =  12,
		WEATHER_MESSAGE		=  13,
		CHAT       			=  14,
		MANAGER_JOIN		=  15,
		MANAGER_PART		=  16,
		STRATEGY		    =  17,
		PIT       			=  18,
		PIT_PLAN            =  19,
		/// <summary>
		/// STINT_0 to STINT_5 take 20 to 25 in order, so stint n is (message)((int)STINT_0 + n).
		/// </summary>
		STINT_0       		=  20,
		STINT_1       		=  21,
		STINT_2       		=  22,
		STINT_3       		=  23,
		STINT_4       		=  24,
		STINT_5       		=  25,
		STINT_NUMBER		=  26,
		WEATHER_STRATEGY	=  27,
		CONNECTION_INFO		=  28,
		TYRE_COMPOUND		=  29,
		FORECAST		    =  30,
		COMMENTARY		    =  31,
		SERVER_TIME		    =  32,
		KERS_ACTIVATE		=  33,
		DRS_ACTIVATE		=  34,
		TIMING				=  35,
		LAP_TIME			=  36,
		LEAD_TIME			=  37,
		GAP_TIME			=  38,
		TYRE_TEMPERATURE    =  39,
		NUM_PITS		    =  40,
		S1_TIME			    =  41,
		S2_TIME			    =  42,
		S3_TIME			    =  43,
		BEST_LAP			=  44,
		BEST_S1				=  45,
		BEST_S2				=  46,
		BEST_S3				=  47,
		PERSONAL_BEST_LAP	=  48,
		PERSONAL_BEST_S1	=  49,
		PERSONAL_BEST_S2	=  50,
		PERSONAL_BEST_S3	=  51,
		SIM_STATUS			=  52,
		EVENT_54			=  53,
		EVENT_55			=  54,
		EVENT_56			=  55,
		EVENT_57			=  56,
		EVENT_58			=  57,
		EVENT_59			=  58,
		FUEL_AMOUNT         =  60,
		HEALTH_AMOUNT       =  61,
		TYRE_CONDITION      =  62,
		TYRE_TEMPERATURE_2  =  63,
		KERS_JUICE			=  64,
		KERS_CHARGED		=  65,
		
		/// <summary>
		/// Codes 70 to 75 hold the component conditions, and 66 to 69 have no member.
		/// </summary>
		ENGINE_CONDITION    =  70,
		FRONTWING_CONDITION =  71,
		REARWING_CONDITION  =  72,
		SIDEPODS_CONDITION  =  73,
		SUSPENSION_CONDITION    =  74,
		INTERNALS_CONDITION =  75,
		
		FUEL_PER_LAP        =  80,
		HEALTH_PER_LAP      =  81,
		TYRE_CONDITION_PER_LAP=  82,
		
		KERS_CONTROL 		=  90,
		
		DRS_CONTROL 		=  91,
		
		SETTING_BOOL		=  120,
		REQUEST_REFRESH     =  121,
		UNSCHEDULED_STOP    =  130,
		TRACK_WETNESS		=  140,
		
		ALL_SETTINGS        =  149,
		SAVE_SETTING        =  150,
		
		PING				=  151, /*ping pong*/
		PONG				=  152,
		/// <summary>
		/// STINT_INFO is 160 and STINT_INFO_1 to STINT_INFO_20 take 161 to 180, so suffix n is
		/// STINT_INFO plus n.
		/// </summary>
		STINT_INFO			=  160,
		STINT_INFO_1		=  161,
		STINT_INFO_2		=  162,
		STINT_INFO_3	    =  163,
		STINT_INFO_4		=  164,
		STINT_INFO_5		=  165,
		STINT_INFO_6		=  166,
		STINT_INFO_7		=  167,
		STINT_INFO_8		=  168,
		STINT_INFO_9		=  169,
		STINT_INFO_10		=  170,
		STINT_INFO_11		=  171,
		STINT_INFO_12		=  172,
		STINT_INFO_13		=  173,
		STINT_INFO_14	    =  174,
		STINT_INFO_15		=  175,
		STINT_INFO_16		=  176,
		STINT_INFO_17		=  177,
		STINT_INFO_18		=  178,
		STINT_INFO_19		=  179,
		STINT_INFO_20		=  180,
	}
}
