/*
 * Keeps a fixed, ordered table of TrackedBundleVersionInfo values, one static field per version
 * string, and one shared instance whose history list and current entry are built from them. The
 * static fields are set first, in textual order. The Instance field then runs the constructor,
 * which copies each listed field into history in declaration order and appends current last. The
 * static Current property reads through that single instance, while
 * CurrentAndroidBundleVersionCode is a separate constant that does not follow from the table.
 */
using System.Collections;

public class TrackedBundleVersion
{
	/// <summary>
	/// Static readonly rather than const, so code in other assemblies reads the value at run time
	/// instead of having the literal copied into its own compiled output.
	/// </summary>
	public static readonly string bundleIdentifier				   = "com.velvovik.solitairejam";

	/// <summary>
	/// Each entry pairs a version string with an integer that grows by one per declaration,
	/// starting at 0 here; the constructor adds them in the same order, so the value built with
	/// integer n lands at history index n.
	/// </summary>
	public static readonly TrackedBundleVersionInfo Version_1_0_14 = new TrackedBundleVersionInfo("1.0.14", 0);
	public static readonly TrackedBundleVersionInfo Version_1_0_15 = new TrackedBundleVersionInfo("1.0.15", 1);
	public static readonly TrackedBundleVersionInfo Version_1_0_16 = new TrackedBundleVersionInfo("1.0.16", 2);
	public static readonly TrackedBundleVersionInfo Version_1_1_0  = new TrackedBundleVersionInfo("1.1.0", 3);
	public static readonly TrackedBundleVersionInfo Version_1_1_1  = new TrackedBundleVersionInfo("1.1.1", 4);
	public static readonly TrackedBundleVersionInfo Version_1_1_2  = new TrackedBundleVersionInfo("1.1.2", 5);
	public static readonly TrackedBundleVersionInfo Version_1_1_3  = new TrackedBundleVersionInfo("1.1.3", 6);
	public static readonly TrackedBundleVersionInfo Version_1_1_4  = new TrackedBundleVersionInfo("1.1.4", 7);
	public static readonly TrackedBundleVersionInfo Version_1_1_5  = new TrackedBundleVersionInfo("1.1.5", 8);
	/// <summary>
	/// The integer stays consecutive even where the version string jumps, as from 1.1.5 with 8 to
	/// 1.1.15 with 9, so it counts declared entries rather than mirroring any part of the version
	/// string.
	/// </summary>
	public static readonly TrackedBundleVersionInfo Version_1_1_15 = new TrackedBundleVersionInfo("1.1.15", 9);
	public static readonly TrackedBundleVersionInfo Version_1_1_16 = new TrackedBundleVersionInfo("1.1.16", 10);
	public static readonly TrackedBundleVersionInfo Version_1_1_17 = new TrackedBundleVersionInfo("1.1.17", 11);
	public static readonly TrackedBundleVersionInfo Version_1_1_18 = new TrackedBundleVersionInfo("1.1.18", 12);
	public static readonly TrackedBundleVersionInfo Version_1_1_19 = new TrackedBundleVersionInfo("1.1.19", 13);
	public static readonly TrackedBundleVersionInfo Version_1_1_20 = new TrackedBundleVersionInfo("1.1.20", 14);
	public static readonly TrackedBundleVersionInfo Version_1_1_21 = new TrackedBundleVersionInfo("1.1.21", 15);
	public static readonly TrackedBundleVersionInfo Version_1_1_22 = new TrackedBundleVersionInfo("1.1.22", 16);
	public static readonly TrackedBundleVersionInfo Version_1_1_23 = new TrackedBundleVersionInfo("1.1.23", 17);
	public static readonly TrackedBundleVersionInfo Version_1_2_0  = new TrackedBundleVersionInfo("1.2.0", 18);
	public static readonly TrackedBundleVersionInfo Version_1_2_1  = new TrackedBundleVersionInfo("1.2.1", 19);
	public static readonly TrackedBundleVersionInfo Version_1_2_2  = new TrackedBundleVersionInfo("1.2.2", 20);
	public static readonly TrackedBundleVersionInfo Version_1_2_3  = new TrackedBundleVersionInfo("1.2.3", 21);
	public static readonly TrackedBundleVersionInfo Version_1_2_4  = new TrackedBundleVersionInfo("1.2.4", 22);
	public static readonly TrackedBundleVersionInfo Version_1_2_5  = new TrackedBundleVersionInfo("1.2.5", 23);
	public static readonly TrackedBundleVersionInfo Version_1_2_6  = new TrackedBundleVersionInfo("1.2.6", 24);
	public static readonly TrackedBundleVersionInfo Version_1_2_7  = new TrackedBundleVersionInfo("1.2.7", 25);
	public static readonly TrackedBundleVersionInfo Version_1_2_10 = new TrackedBundleVersionInfo("1.2.10", 26);
	public static readonly TrackedBundleVersionInfo Version_1_2_11 = new TrackedBundleVersionInfo("1.2.11", 27);
	public static readonly TrackedBundleVersionInfo Version_1_2_12 = new TrackedBundleVersionInfo("1.2.12", 28);
	public static readonly TrackedBundleVersionInfo Version_1_2_13 = new TrackedBundleVersionInfo("1.2.13", 29);
	public static readonly TrackedBundleVersionInfo Version_1_2_14 = new TrackedBundleVersionInfo("1.2.14", 30);
	public static readonly TrackedBundleVersionInfo Version_1_2_15 = new TrackedBundleVersionInfo("1.2.15", 31);
	public static readonly TrackedBundleVersionInfo Version_1_2_16 = new TrackedBundleVersionInfo("1.2.16", 32);
	public static readonly TrackedBundleVersionInfo Version_1_2_17 = new TrackedBundleVersionInfo("1.2.17", 33);
	public static readonly TrackedBundleVersionInfo Version_1_3_0  = new TrackedBundleVersionInfo("1.3.0", 34);
	/// <summary>
	/// Integer order and version-number order differ here: 1.3.0 takes 34 and 1.2.20 takes 35, so
	/// sorting by the integer puts 1.2.20 after 1.3.0, while comparing version numbers puts it
	/// before.
	/// </summary>
	public static readonly TrackedBundleVersionInfo Version_1_2_20 = new TrackedBundleVersionInfo("1.2.20", 35);
	public static readonly TrackedBundleVersionInfo Version_1_3_1  = new TrackedBundleVersionInfo("1.3.1", 36);
	public static readonly TrackedBundleVersionInfo Version_1_5_0  = new TrackedBundleVersionInfo("1.5.0", 37);
	public static readonly TrackedBundleVersionInfo Version_1_5_1  = new TrackedBundleVersionInfo("1.5.1", 38);
	public static readonly TrackedBundleVersionInfo Version_1_5_2  = new TrackedBundleVersionInfo("1.5.2", 39);
	public static readonly TrackedBundleVersionInfo Version_1_5_3  = new TrackedBundleVersionInfo("1.5.3", 40);
	public static readonly TrackedBundleVersionInfo Version_1_5_4  = new TrackedBundleVersionInfo("1.5.4", 41);
	public static readonly TrackedBundleVersionInfo Version_1_5_5  = new TrackedBundleVersionInfo("1.5.5", 42);
	public static readonly TrackedBundleVersionInfo Version_1_5_6  = new TrackedBundleVersionInfo("1.5.6", 43);
	public static readonly TrackedBundleVersionInfo Version_1_5_7  = new TrackedBundleVersionInfo("1.5.7", 44);
	public static readonly TrackedBundleVersionInfo Version_1_5_8  = new TrackedBundleVersionInfo("1.5.8", 45);
	public static readonly TrackedBundleVersionInfo Version_1_5_9  = new TrackedBundleVersionInfo("1.5.9", 46);
	public static readonly TrackedBundleVersionInfo Version_1_5_10 = new TrackedBundleVersionInfo("1.5.10", 47);
	public static readonly TrackedBundleVersionInfo Version_1_5_11 = new TrackedBundleVersionInfo("1.5.11", 48);
	public static readonly TrackedBundleVersionInfo Version_1_6_0  = new TrackedBundleVersionInfo("1.6.0", 49);
	public static readonly TrackedBundleVersionInfo Version_1_6_1  = new TrackedBundleVersionInfo("1.6.1", 50);
	public static readonly TrackedBundleVersionInfo Version_1_6_2  = new TrackedBundleVersionInfo("1.6.2", 51);
	public static readonly TrackedBundleVersionInfo Version_1_6_3  = new TrackedBundleVersionInfo("1.6.3", 52);
	public static readonly TrackedBundleVersionInfo Version_1_7_0  = new TrackedBundleVersionInfo("1.7.0", 53);
	public static readonly TrackedBundleVersionInfo Version_1_7_1  = new TrackedBundleVersionInfo("1.7.1", 54);
	public static readonly TrackedBundleVersionInfo Version_1_7_2  = new TrackedBundleVersionInfo("1.7.2", 55);
	public static readonly TrackedBundleVersionInfo Version_1_7_3  = new TrackedBundleVersionInfo("1.7.3", 56);
	public static readonly TrackedBundleVersionInfo Version_1_8_0  = new TrackedBundleVersionInfo("1.8.0", 57);
	public static readonly TrackedBundleVersionInfo Version_1_8_1  = new TrackedBundleVersionInfo("1.8.1", 58);
	public static readonly TrackedBundleVersionInfo Version_1_9_0  = new TrackedBundleVersionInfo("1.9.0", 59);
	public static readonly TrackedBundleVersionInfo Version_1_9_1  = new TrackedBundleVersionInfo("1.9.1", 60);
	public static readonly TrackedBundleVersionInfo Version_1_9_2  = new TrackedBundleVersionInfo("1.9.2", 61);
	public static readonly TrackedBundleVersionInfo Version_1_9_3  = new TrackedBundleVersionInfo("1.9.3", 62);
	/// <summary>
	/// A plain string comparison would put "1.10.0" before "1.9.3" because '1' sorts below '9',
	/// while the integers, 63 against 62, keep the declared order.
	/// </summary>
	public static readonly TrackedBundleVersionInfo Version_1_10_0 = new TrackedBundleVersionInfo("1.10.0", 63);
	public static readonly TrackedBundleVersionInfo Version_1_11_0 = new TrackedBundleVersionInfo("1.11.0", 64);
	public static readonly TrackedBundleVersionInfo Version_1_12_0 = new TrackedBundleVersionInfo("1.12.0", 65);
	public static readonly TrackedBundleVersionInfo Version_1_14_0 = new TrackedBundleVersionInfo("1.14.0", 66);
	public static readonly TrackedBundleVersionInfo Version_1_16_0 = new TrackedBundleVersionInfo("1.16.0", 67);
	public static readonly TrackedBundleVersionInfo Version_1_16_1 = new TrackedBundleVersionInfo("1.16.1", 68);
	public static readonly TrackedBundleVersionInfo Version_1_17_0 = new TrackedBundleVersionInfo("1.17.0", 69);
	public static readonly TrackedBundleVersionInfo Version_1_17_1 = new TrackedBundleVersionInfo("1.17.1", 70);
	public static readonly TrackedBundleVersionInfo Version_1_17_2 = new TrackedBundleVersionInfo("1.17.2", 71);
	public static readonly TrackedBundleVersionInfo Version_1_17_3 = new TrackedBundleVersionInfo("1.17.3", 72);
	public static readonly TrackedBundleVersionInfo Version_1_17_4 = new TrackedBundleVersionInfo("1.17.4", 73);
	public static readonly TrackedBundleVersionInfo Version_1_17_5 = new TrackedBundleVersionInfo("1.17.5", 74);
	public static readonly TrackedBundleVersionInfo Version_1_17_6 = new TrackedBundleVersionInfo("1.17.6", 75);
	public static readonly TrackedBundleVersionInfo Version_1_17_7 = new TrackedBundleVersionInfo("1.17.7", 76);
	public static readonly TrackedBundleVersionInfo Version_1_18_0 = new TrackedBundleVersionInfo("1.18.0", 77);

	/// <summary>
	/// The integer carries on from 77 at 1.18.0 to 78 at 1.18.2, so a new entry placed between them
	/// would need every later integer shifted by one to keep history index n matching integer n.
	/// </summary>
	public static readonly TrackedBundleVersionInfo Version_1_18_2  = new TrackedBundleVersionInfo("1.18.2",78);
	public static readonly TrackedBundleVersionInfo Version_1_18_3  = new TrackedBundleVersionInfo("1.18.3",79);
	public static readonly TrackedBundleVersionInfo Version_1_18_4  = new TrackedBundleVersionInfo("1.18.4",80);
	public static readonly TrackedBundleVersionInfo Version_1_18_5  = new TrackedBundleVersionInfo("1.18.5",81);
	public static readonly TrackedBundleVersionInfo Version_1_18_6  = new TrackedBundleVersionInfo("1.18.6",82);
	public static readonly TrackedBundleVersionInfo Version_1_18_7  = new TrackedBundleVersionInfo("1.18.7",83);
	public static readonly TrackedBundleVersionInfo Version_1_18_8  = new TrackedBundleVersionInfo("1.18.8",84);
	public static readonly TrackedBundleVersionInfo Version_1_18_9  = new TrackedBundleVersionInfo("1.18.9",85);
	public static readonly TrackedBundleVersionInfo Version_1_18_10 = new TrackedBundleVersionInfo("1.18.10",86);
	public static readonly TrackedBundleVersionInfo Version_1_18_11 = new TrackedBundleVersionInfo("1.18.11",87);
	public static readonly TrackedBundleVersionInfo Version_1_19_1  = new TrackedBundleVersionInfo("1.19.1",88);
	public static readonly TrackedBundleVersionInfo Version_1_19_2  = new TrackedBundleVersionInfo("1.19.2",89);
	public static readonly TrackedBundleVersionInfo Version_1_19_3  = new TrackedBundleVersionInfo("1.19.3",90);
	public static readonly TrackedBundleVersionInfo Version_1_19_4  = new TrackedBundleVersionInfo("1.19.4",91);
	public static readonly TrackedBundleVersionInfo Version_1_19_5  = new TrackedBundleVersionInfo("1.19.5",92);
	public static readonly TrackedBundleVersionInfo Version_1_19_6  = new TrackedBundleVersionInfo("1.19.6",93);
	public static readonly TrackedBundleVersionInfo Version_1_19_7  = new TrackedBundleVersionInfo("1.19.7",94);
	public static readonly TrackedBundleVersionInfo Version_1_20_0  = new TrackedBundleVersionInfo("1.20.0",95);
	public static readonly TrackedBundleVersionInfo Version_1_20_1  = new TrackedBundleVersionInfo("1.20.1",96);
	public static readonly TrackedBundleVersionInfo Version_1_21_0  = new TrackedBundleVersionInfo("1.21.0",97);
	public static readonly TrackedBundleVersionInfo Version_1_22_0  = new TrackedBundleVersionInfo("1.22.0",98);
	
	public static readonly TrackedBundleVersionInfo Version_1_22_1  = new TrackedBundleVersionInfo("1.22.1",99);
	/// <summary>
	/// Newest entry, 100. It is not added to history by name but reaches it through the current
	/// field, so making a newer version current means adding this field to the constructor's
	/// explicit list.
	/// </summary>
	public static readonly TrackedBundleVersionInfo Version_1_22_2  = new TrackedBundleVersionInfo("1.22.2", 100);

	/// <summary>
	/// Must stay below every Version field: static field initializers run in textual order, so here
	/// the constructor sees them all set, while placed above them it would read null for each and
	/// fill history and current with nulls.
	/// </summary>
	public static readonly TrackedBundleVersion Instance            = new TrackedBundleVersion();
	/// <summary>
	/// Shorthand for Instance.current; since current is a public, writable field, any assignment to
	/// Instance.current changes what this returns for every caller.
	/// </summary>
	public static TrackedBundleVersionInfo      Current
    {
		get { return Instance.current; }
    }

	/// <summary>
	/// A fixed literal, not derived from current or from any entry's integer (current's is 100), so
	/// changing current leaves it unchanged; the two only move together if both are edited.
	/// </summary>
	public static int CurrentAndroidBundleVersionCode
    {
		get { return 59; }
    }


	/// <summary>
	/// Non-generic ArrayList, so items come back as object and readers cast them to
	/// TrackedBundleVersionInfo; it is public and mutable, so anything added later changes the list
	/// every reader of Instance sees.
	/// </summary>
	public ArrayList history = new ArrayList();

	/// <summary>
	/// Instance field initializers run before the constructor body, so this already holds
	/// Version_1_22_2 when the constructor's last Add reads it.
	/// </summary>
	public TrackedBundleVersionInfo current = Version_1_22_2;
	

	/// <summary>
	/// Public, so other code can build further objects, each with its own history list holding the
	/// same shared static entries; only Instance feeds Current.
	/// </summary>
	public TrackedBundleVersion()
	{
		// Oldest first; after the constructor finishes, history holds 101 entries, indexes 0 to
		// 100, each at the index equal to its integer.
		history.Add(Version_1_0_14);
		history.Add(Version_1_0_15);
		history.Add(Version_1_0_16);
		history.Add(Version_1_1_0);
		history.Add(Version_1_1_1);
		history.Add(Version_1_1_2);
		history.Add(Version_1_1_3);
		history.Add(Version_1_1_4);
		history.Add(Version_1_1_5);
		history.Add(Version_1_1_15);
		history.Add(Version_1_1_16);
		history.Add(Version_1_1_17);
		history.Add(Version_1_1_18);
		history.Add(Version_1_1_19);
		history.Add(Version_1_1_20);
		history.Add(Version_1_1_21);
		history.Add(Version_1_1_22);
		history.Add(Version_1_1_23);
		history.Add(Version_1_2_0);
		history.Add(Version_1_2_1);
		history.Add(Version_1_2_2);
		history.Add(Version_1_2_3);
		history.Add(Version_1_2_4);
		history.Add(Version_1_2_5);
		history.Add(Version_1_2_6);
		history.Add(Version_1_2_7);
		history.Add(Version_1_2_10);
		history.Add(Version_1_2_11);
		history.Add(Version_1_2_12);
		history.Add(Version_1_2_13);
		history.Add(Version_1_2_14);
		history.Add(Version_1_2_15);
		history.Add(Version_1_2_16);
		history.Add(Version_1_2_17);
		history.Add(Version_1_3_0);
		// Added after 1.3.0 to match its integer 35 rather than version-number order, so history
		// index 35 holds 1.2.20.
		history.Add(Version_1_2_20);
		history.Add(Version_1_3_1);
		history.Add(Version_1_5_0);
		history.Add(Version_1_5_1);
		history.Add(Version_1_5_2);
		history.Add(Version_1_5_3);
		history.Add(Version_1_5_4);
		history.Add(Version_1_5_5);
		history.Add(Version_1_5_6);
		history.Add(Version_1_5_7);
		history.Add(Version_1_5_8);
		history.Add(Version_1_5_9);
		history.Add(Version_1_5_10);
		history.Add(Version_1_5_11);
		history.Add(Version_1_6_0);
		history.Add(Version_1_6_1);
		history.Add(Version_1_6_2);
		history.Add(Version_1_6_3);
		history.Add(Version_1_7_0);
		history.Add(Version_1_7_1);
		history.Add(Version_1_7_2);
		history.Add(Version_1_7_3);
		history.Add(Version_1_8_0);
		history.Add(Version_1_8_1);
		history.Add(Version_1_9_0);
		history.Add(Version_1_9_1);
		history.Add(Version_1_9_2);
		history.Add(Version_1_9_3);
		history.Add(Version_1_10_0);
		history.Add(Version_1_11_0);
		history.Add(Version_1_12_0);
		history.Add(Version_1_14_0);
		history.Add(Version_1_16_0);
		history.Add(Version_1_16_1);
		history.Add(Version_1_17_0);
		history.Add(Version_1_17_1);
		history.Add(Version_1_17_2);
		history.Add(Version_1_17_3);
		history.Add(Version_1_17_4);
		history.Add(Version_1_17_5);
		history.Add(Version_1_17_6);
		history.Add(Version_1_17_7);
		history.Add(Version_1_18_0);

		history.Add(Version_1_18_2);
		history.Add(Version_1_18_3);
		history.Add(Version_1_18_4);
		history.Add(Version_1_18_5);
		history.Add(Version_1_18_6);
		history.Add(Version_1_18_7);
		history.Add(Version_1_18_8);
		history.Add(Version_1_18_9);
		history.Add(Version_1_18_10);
		history.Add(Version_1_18_11);
		history.Add(Version_1_19_1);
		history.Add(Version_1_19_2);
		history.Add(Version_1_19_3);
		history.Add(Version_1_19_4);
		history.Add(Version_1_19_5);
		history.Add(Version_1_19_6);
		history.Add(Version_1_19_7);
		history.Add(Version_1_20_0);
		history.Add(Version_1_20_1);
		history.Add(Version_1_21_0);
		history.Add(Version_1_22_0);
		
		// Last explicit entry, index 99; listing the current version here too would put it in
		// history twice, at 100 and 101.
		history.Add(Version_1_22_1);

		// Appended last, so history's final element, at index 100, is the current version as it
		// stood at construction; later changes to current do not touch history.
		history.Add(current);
	}
}
