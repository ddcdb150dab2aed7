/*
 * Drives a page-stack UI for recording four audio items per theme and assembling them into a
 * trailer. Start finds each theme's play buttons by name, counts them in dim, and opens the main
 * page. PushPage and Back keep only the top page of pagesStack active. ShowActionRecorders picks a
 * theme and resets the shared recorded flags when the theme changes; Recorded marks a column done,
 * and the make button appears once every counted column is recorded. PlayTrailer and
 * PlayRecTrailer copy the four recorded clips into every trailer player before handing off to
 * OutputRecorder.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class TrailerManager : MonoBehaviour
{ 
	/// <summary>
	/// Shared by MakeTrailer and Back, so each call of either shifts both of their GameOver
	/// schedules.
	/// </summary>
	private int ad_cnt = 0;
	/// <summary>
	/// Set in Awake: 1 when the system language reports English, 0 for every other language.
	/// </summary>
	public static int lang = 1; // 0: ko, 1: en
	/// <summary>
	/// Item selected for Record and Play; both switch on it without a default, so a value outside
	/// the four handled cases does nothing.
	/// </summary>
	public ItemPlayback.ItemType type;
	public AudioSource yourName;
	public AudioSource friendName;
	public AudioSource number;
	public AudioSource bodyPart;
	public GameObject main;
	public GameObject[] recordersList = null;
	public GameObject recorder;
	public GameObject[] trailerPlayer = null;
	public GameObject recBtn;
	public GameObject[] makeButton = null;
	public List<GameObject> pagesStack = new List<GameObject>();
	public Text  recordTimer; 

	public AudioSource[] yourNamePlayers;
	public AudioSource[] friendNamePlayers;
	public AudioSource[] numberPlayers;
	public AudioSource[] bodyPartPlayers;

	public GameObject[,] playButtons = null; // rows: themes, columns: recorders in the theme

	/// <summary>
	/// -1 means no theme has been chosen yet, and ShowActionRecorders treats -1 as a theme change
	/// that resets recordings.
	/// </summary>
	public int curTheme = -1;

	/// <summary>
	/// One flag per button column, shared by all themes and cleared by Init whenever the theme
	/// changes.
	/// </summary>
	bool[] recorded = null; 
	/// <summary>
	/// Number of pb_ buttons found per theme; later loops walk indices 0 to dim-1, so a theme's
	/// buttons must be numbered from 0 without gaps.
	/// </summary>
	int[] dim = null;

	void Awake() // Ko 0 , En 1
	{
		if (Application.systemLanguage.ToString() == "English") {
			lang = 1;
		} else {
			lang = 0;
		}   
	}  

	void Start()
	{
		dim = new int[3];

		playButtons = new GameObject[3,4];      // 3 == themes   4 == recording play button (called by arrayIndex)

			
		for (int i = 0; i < playButtons.GetLength(0); i++) 
		{
			dim[i] = 0;
			for (int j = 0; j < playButtons.GetLength(1); j++) {
				// Buttons are found by scene name, e.g. theme 1, column 2 looks for pb_1_2;
				// GameObject.Find returns only active objects, so the buttons must be active when
				// Start runs.
				playButtons [i, j] = GameObject.Find ("pb_" + i + "_" + j);
				if (playButtons [i, j] != null) {
					Debug.Log ("found pb_" + i + "_" + j);
					dim [i]++;
				} else {
					Debug.Log ("not found pb_" + i + "_" + j);
				}
			}
		}

		for (int i = 0; i < recordersList.GetLength(0); i++) 
		{
			recordersList [i].SetActive (false);
		}
	
		// Main is pushed first so it stays at the bottom of the stack, where Back never removes
		// it.
		PushPage (main);
		Init ();
	}



	/// <summary>
	/// Clears every recorded flag and hides every play button in all themes; runs on Start and on
	/// each theme switch.
	/// </summary>
	void Init(){
		recorded = new bool[playButtons.GetLength (1)];

		for (int i = 0; i < playButtons.GetLength(0); i++) 
		{
			for (int j = 0; j < playButtons.GetLength(1); j++) 
			{
				if ( playButtons[i,j] != null) 
				{
					playButtons[i,j].SetActive(false);
				}
				recorded[j] = false;
			}
		}
	}

	void Update()
	{
	}

	void PushPage( GameObject go )
	{
		// Only the previous top page is hidden; pages below it are already inactive from earlier
		// pushes.
		if( pagesStack.Count > 0 )	pagesStack[ pagesStack.Count-1].SetActive(false);
		go.SetActive(true);
		pagesStack.Add( go );

	}

	public void ShowActionRecorders( int curTheme_ )
	{
		// Reopening the same theme keeps its recordings: going from theme 0 to theme 1 clears
		// them, but going from 0 back to 0 does not.
		if( curTheme_ == -1 || curTheme != curTheme_ )
		{				
			curTheme = curTheme_;
			Init ();
		}

		if ( curTheme != -1 ) 
		{
			curTheme = curTheme_;
		}

		PushPage(recordersList[curTheme]);
		recordTimer.enabled  = false;
		recBtn.SetActive(true);

		// Shows a play button only for the columns already recorded in this theme.
		for (int i = 0; i < dim[curTheme]; i++)
		{
			if( playButtons [curTheme,i] != null )
			{
				if (recorded [i]) 
				{
					playButtons [curTheme, i].SetActive (true);
				} 
				else 
				{
					playButtons [curTheme, i].SetActive (false);
				}
			}
		}

		if (getAllRec ()) 
		{
			makeButton [curTheme].SetActive (true);
		} 
		else 
		{
			makeButton [curTheme].SetActive (false);
		}
	}

	bool getAllRec()
	{
		// With dim 0 the loop never runs and true is returned, so a theme with no found buttons
		// shows its make button at once.
		for (int i = 0; i < dim[curTheme]; i++)
		{
			Debug.Log ("recorded[" + i + "] = " + recorded [i]);
			if (!recorded [i])
				return false;
		}
		return true;
	}


	public void ShowRecorder( )
	{
		Debug.Log ("show recorder");
		PushPage(recorder);
	}

	public void Record()
	{			
		// Passes the selected item's AudioSource and its type to the Recorder singleton.
		switch( type )
		{
		case ItemPlayback.ItemType.yourName:
			Recorder.instance.Record( yourName , type );
			break;
		case ItemPlayback.ItemType.friendName:
			Recorder.instance.Record( friendName , type );
			break;
		case ItemPlayback.ItemType.nuber:
			Recorder.instance.Record( number , type );
			break;
		case ItemPlayback.ItemType.bodyPart:
			Recorder.instance.Record( bodyPart , type );
			break;
			
		}
	}

	public void Recorded( ItemPlayback.ItemType what)
	{
		// The ItemType value doubles as the button column, so enum order must match the pb_ column
		// numbers; if that button is missing, the flag stays unset.
		int i = (int)what;
		if (playButtons [curTheme, i] != null) {
			playButtons [curTheme, i].SetActive (true);
			recorded [i] = true;

			if (getAllRec ()) {
				makeButton [curTheme].SetActive (true);
			} else {
				makeButton [curTheme].SetActive (false);
			}
		}
	}

	public void Play()
	{
		switch( type )
		{
		case ItemPlayback.ItemType.yourName:
			yourName.Play();	
			break;
		case ItemPlayback.ItemType.friendName:
			friendName.Play();
			break;
		case ItemPlayback.ItemType.nuber:
			number.Play();
			break;
		case ItemPlayback.ItemType.bodyPart:
			bodyPart.Play();
			break;
		}
	}

	public void PlayTrailer()
	{			
		// Null entries are skipped; each player receives the current clip of its item's source
		// before OutputRecorder starts.
		foreach( AudioSource p in yourNamePlayers )
		{
			if( p != null )
				p.clip = yourName.clip;
		}
		foreach(  AudioSource p in friendNamePlayers )
		{
			if( p != null )
				p.clip = friendName.clip;
		}
		foreach(  AudioSource p in numberPlayers )
		{
			if( p != null )
				p.clip = number.clip;
		}
		foreach(  AudioSource p in bodyPartPlayers )
		{
			if( p != null )
				p.clip = bodyPart.clip;
		}

		FindObjectOfType<OutputRecorder>().Play();
	}

	public void PlayRecTrailer()
	{			
		// Same clip copying as PlayTrailer, but the hand-off calls RecordAndPlay instead of Play.
		foreach( AudioSource p in yourNamePlayers )
		{
			if( p != null )
				p.clip = yourName.clip;
		}
		foreach(  AudioSource p in friendNamePlayers )
		{
			if( p != null )
				p.clip = friendName.clip;
		}
		foreach(  AudioSource p in numberPlayers )
		{
			if( p != null )
				p.clip = number.clip;
		}
		foreach(  AudioSource p in bodyPartPlayers )
		{
			if( p != null )
				p.clip = bodyPart.clip;
		}

		FindObjectOfType<OutputRecorder>().RecordAndPlay();
	}

	public void Share()
	{
		// Builds an Android ACTION_SEND intent that carries the OutputRecorder path as a stream
		// URI with type audio/wav, then starts it from Unity's current activity.
		AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
		AndroidJavaObject intentObj = new AndroidJavaObject("android.content.Intent");
		intentObj.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
		AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
		AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", FindObjectOfType<OutputRecorder>().path);
		intentObj.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
		intentObj.Call<AndroidJavaObject>("setType", "audio/wav");
		AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
		currentActivity.Call("startActivity", intentObj);
	}

	public void MakeTrailer()
	{
		// Indexes by curTheme, so a theme must already have been chosen through
		// ShowActionRecorders.
		PushPage( trailerPlayer[curTheme] );
		// GameOver runs when ad_cnt is a multiple of 3, e.g. on the 1st, 4th and 7th call.
		if( ad_cnt % 3 == 0 )
		{
			GetComponent<Admob>().GameOver();
		}
		ad_cnt++;
	}

	public void Back()
	{
		// With only one page left, nothing changes and the counter does not advance.
		if( pagesStack.Count > 1 )
		{
			pagesStack[ pagesStack.Count-1 ].SetActive(false);
			pagesStack.RemoveAt( pagesStack.Count-1 );
			pagesStack[ pagesStack.Count-1 ].SetActive(true);
			// Checks the shared counter: after three MakeTrailer calls it is 3, so this Back skips
			// GameOver and raises the counter to 4.
			if( ad_cnt % 7 == 0 )
			{
				GetComponent<Admob>().GameOver();
			}
			ad_cnt++;
		}
	}
}
