/*
 * Listens to a microphone through this object's AudioSource, finds the strongest pitch in each
 * frame and counts how often each of the twelve pitch classes occurs. It then ranks all 24 major
 * and minor keys by correlating those counts with a selectable weight profile. Update drives this
 * every frame: AnalyzeSound adds to the histogram, then CalculateKey rebuilds the sorted
 * correlations that OnGUI displays. OnGUI also runs the record/stop button, a timed countdown
 * after recording that may show ads, the profile buttons, and overlays for microphone choice and
 * help. Flags shared by Update, OnGUI and coroutines (listening, analyzing, analyzeAds,
 * showResults, videoFired) sequence these states.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
public class PitchDetect : MonoBehaviour {
	
	/// <summary>
	/// Root-mean-square amplitude of the last block of output samples, computed in AnalyzeSound.
	/// </summary>
	public float rmsValue = 0.0f;
	/// <summary>
	/// Level in decibels relative to refValue, floored at -160; Update treats any value above -160
	/// as sound being present.
	/// </summary>
	public float dbValue = -160.0f;
	/// <summary>
	/// Frequency in Hz of the strongest spectrum peak, or 0 when no bin passes threshold.
	/// </summary>
	public float pitchValue = 0.0f;
	
	public string note = "";
	
	/// <summary>
	/// Both buffers are sized to qSamples in Start, and AnalyzeSound reads qSamples entries from
	/// each, so qSamples must not change after Start.
	/// </summary>
	private float[] samples;
	private float[] spectrum;
	
	/// <summary>
	/// Pitch-class index into notes for the last detected pitch; the debug display also uses it to
	/// index notes.
	/// </summary>
	private int noteNumerical = 0;
	
	/// <summary>
	/// Name of the top-ranked key, such as "G Major", taken from sortedCorrelations in CalculateKey
	/// and logged when an analysis ends.
	/// </summary>
	private string key;
	private float certainty;
	
	/// <summary>
	/// Device name passed to Microphone.Start and Microphone.End; Start sets it to the first device
	/// and MicSelect can replace it.
	/// </summary>
	private string mic;

    public GUISkin guiSkin;
    public Texture2D background;
    /// <summary>
    /// When false, OnGUI disables the main controls so only the open mic or help overlay responds.
    /// </summary>
    public bool guiOn = true;
    /// <summary>
    /// One scroll position shared by the mic and help overlays.
    /// </summary>
    private Vector2 scrollPos = new Vector2();
	
	/// <summary>
	/// Pressed state of the listen button; GUIToggleButton reports every flip, so successive
	/// presses alternate between start and stop.
	/// </summary>
	private bool listenToggle = false;
	private bool micToggle = false;
    /// <summary>
    /// micOn and helpOn keep their overlay drawn until a device is chosen or the return button is
    /// pressed.
    /// </summary>
    private bool micOn = false;
    private bool helpToggle = false;
    private bool helpOn = false;
	/// <summary>
	/// Set by the stop press and by Update whenever the level is above the floor and no recording
	/// is running; drives the "ANALYZING..." label.
	/// </summary>
	private bool analyzing = false;
	/// <summary>
	/// Previous-frame and current-frame copies of analyzing, which Update compares to find the
	/// frame in which analysis stops.
	/// </summary>
	private bool oldAnalyzing = false;
	private bool newAnalyzing = false;
	
	/// <summary>
	/// Time.time when the countdown began; the countdown is computed as a target minus (Time.time -
	/// analyzeStart), so moving this earlier shortens it.
	/// </summary>
	private float analyzeStart = 0.0f;
    private float timeRemaining = 15.0f;
    /// <summary>
    /// True while the countdown after a recording is running.
    /// </summary>
    private bool analyzeAds = false;
	/// <summary>
	/// Length in seconds of the last recording; it selects which countdown formula OnGUI uses.
	/// </summary>
	private float length = 0.0f;
    /// <summary>
    /// Set once a video ad has been requested for the current countdown, so OnGUI, which runs many
    /// times per frame, requests it only once.
    /// </summary>
    private bool videoFired = false;
    /// <summary>
    /// Update lowers this every frame; a fullscreen ad is shown only after it reaches zero, and
    /// showing one resets it to 1 s.
    /// </summary>
    private float fullScreenTimer = 1.0f;

    private RevMob revmob;
    private VungleWarpper vungle;
    private string vungleKey = "YOUR_VUNGLE_APP_ID";
	
	/// <summary>
	/// Set when the countdown finishes; gates the key labels and the too-quiet message.
	/// </summary>
	private bool showResults = false;
	/// <summary>
	/// One flag per profile button, in KeyDetectionProfiles order; SelectProfile leaves exactly one
	/// of them set.
	/// </summary>
	private bool[] weightsTog = new bool[5];

	/// <summary>
	/// Number of samples and spectrum bins per analysis; it also scales the bin-to-Hz conversion.
	/// </summary>
	public int qSamples = 1024;
	/// <summary>
	/// Amplitude that maps to 0 dB; an RMS of 0.01 gives 20 * log10(0.1) = -20 dB.
	/// </summary>
	public float refValue = 0.1f;
	/// <summary>
	/// Minimum magnitude a spectrum bin needs before it can be chosen as the peak.
	/// </summary>
	public float threshold = 0.02f;
	
	private float listenStart = 0.0f;
	private bool listening = false;
	
	/// <summary>
	/// Twelve counters indexed by pitch class; AnalyzeSound increments them and Correlate reads
	/// them. They are rebuilt for each recording and zeroed on a profile change.
	/// </summary>
	private List<int> noteOccurences = new List<int>();
	/// <summary>
	/// Twelve placeholder entries built in Start, read by PerformCorrelation.
	/// </summary>
	private List<RankElement> rankings = new List<RankElement>();
	public KeyDetectionProfiles keyDetectionProfile;

    /// <summary>
    /// Each table holds twelve weights keyed by the names in notes. Because Correlate rotates by
    /// the tonic, the weight stored under a name at index n applies to the pitch class n semitones
    /// above the tonic.
    /// </summary>
    private Dictionary<string, float> weightsMajor = new Dictionary<string, float>();
    private Dictionary<string, float> weightsMinor = new Dictionary<string, float>();
	/// <summary>
	/// Holds 24 entries keyed "&lt;note&gt; Major" and "&lt;note&gt; Minor"; Correlate overwrites
	/// them in place every frame.
	/// </summary>
	private Dictionary<string, float> correlations = new Dictionary<string, float>();
	
    /// <summary>
    /// The correlations ordered from highest to lowest; OnGUI reads the first five entries.
    /// </summary>
    private List<KeyValuePair<string, float>> sortedCorrelations = new List<KeyValuePair<string, float>>();
	
	/// <summary>
	/// 2^(1/12), the frequency ratio of one equal-tempered semitone; CalculateNote divides by its
	/// logarithm.
	/// </summary>
	private float kTwelvthRoot = 1.0594631f;
    /// <summary>
    /// The index of each name is its distance in semitones above C; CalculateNote and Correlate
    /// both rely on this order.
    /// </summary>
    private string[] notes = { "C", "C#", "D", "D#", "E", "F", "F#", "G", "G#", "A", "A#", "B" };
    /// <summary>
    /// Optional debug label; Update writes level, pitch and note into it only when it is assigned.
    /// </summary>
    public GUIText display;

    /// <summary>
    /// Per-platform app ids passed to the banner and fullscreen ad SDK in Awake.
    /// </summary>
    private static readonly Dictionary<string, string> appIds = new Dictionary<string, string>
    {
        {"Android", "YOUR_REVMOB_ANDROID_APP_ID"},
        {"IOS", "YOUR_REVMOB_IOS_APP_ID"},
    };

    /// <summary>
    /// Draws a toggle and shifts its content by (3, 8.5) while on, so the pressed state looks
    /// pushed in. Clearing GUI.changed first means the return value reflects only this control,
    /// true on both off-to-on and on-to-off. The offset is written into the shared style object
    /// that is passed in.
    /// </summary>
    bool GUIToggleButton(ref bool toggle, string label, GUIStyle style)
    {
        GUI.changed = false;

        if (toggle)
        {
            style.contentOffset = new Vector2(3, 8.5f);
        }
        else
        {
            style.contentOffset = new Vector2(0, 0);
        }

        toggle = GUILayout.Toggle(toggle, label, style);

        return GUI.changed;
    }

    void Awake()
    {
        // The vungle wrapper comes from GetComponent, so it must sit on the same GameObject; OnGUI
        // queries it later for video availability.
        revmob = RevMob.Start(appIds);
        vungle = GetComponent<VungleWarpper>();
        vungle.init(vungleKey);
        AdColony.Configure(
            "1.0",
            "YOUR_ADCOLONY_APP_ID",
            "YOUR_ADCOLONY_ZONE_ID"
            );
        Playtomic.Initialize(0, "YOUR_PLAYTOMIC_GUID", "YOUR_PLAYTOMIC_API_KEY");
        Playtomic.Log.View();
        Playtomic.Log.ForceSend();
        // Positions the native banner at bottom-middle and shows it through the Android calls in
        // CreateAd.
        CreateAd("bottom", "middle");
    }

	// Use this for initialization
	void Start () {
        // One counter and one placeholder per pitch class; later code indexes the histogram from 0
        // to 11.
        for (int i = 0; i < 12; i++)
        {
            noteOccurences.Add(0);
            rankings.Add(new RankElement(0, 0, "0"));
        }

        samples = new float[qSamples];
        spectrum = new float[qSamples];
        // Defaults to the first device in the list.
        mic = Microphone.devices[0];
        // The button flag and the profile are set together, as SelectProfile(0) would, so the
        // highlighted button matches the tables PopulateWeightValues loads next.
        weightsTog[0] = true;
        keyDetectionProfile = KeyDetectionProfiles.AardenEssen;
        PopulateWeightValues();
        // The source plays without regard to the AudioListener volume setting.
        audio.ignoreListenerVolume = true;
	}

    /// <summary>
    /// Rebuilds both weight tables for the current profile and zeros the histogram, so counts
    /// gathered under the previous profile are not scored with the new one. The tables are cleared
    /// first because Dictionary.Add throws on a duplicate key.
    /// </summary>
    void PopulateWeightValues()
    {
        weightsMajor.Clear();
        weightsMinor.Clear();
        for (int i = 0; i < 12; i++)
        {
            noteOccurences[i] = 0;
        }
        // Every branch adds twelve major and twelve minor weights. Branches that use string
        // literals must spell them exactly as in notes, or Correlate's lookups fail.
        if (keyDetectionProfile == KeyDetectionProfiles.AardenEssen)
        {
            weightsMajor.Add(notes[0], 17.7661f);
            weightsMajor.Add(notes[1], 0.145624f);
            weightsMajor.Add(notes[2], 14.9265f);
            weightsMajor.Add(notes[3], 0.160186f);

            weightsMajor.Add(notes[4], 19.8049f);
            weightsMajor.Add(notes[5], 11.3587f);
            weightsMajor.Add(notes[6], 0.291248f);
            weightsMajor.Add(notes[7], 22.062f);

            weightsMajor.Add(notes[8], 0.145624f);
            weightsMajor.Add(notes[9], 8.15494f);
            weightsMajor.Add(notes[10], 0.232998f);
            weightsMajor.Add(notes[11], 4.95122f);

            weightsMinor.Add(notes[0], 18.2648f);
            weightsMinor.Add(notes[1], 0.737619f);
            weightsMinor.Add(notes[2], 14.0499f);
            weightsMinor.Add(notes[3], 16.8599f);

            weightsMinor.Add(notes[4], 0.702494f);
            weightsMinor.Add(notes[5], 14.4362f);
            weightsMinor.Add(notes[6], 0.702494f);
            weightsMinor.Add(notes[7], 18.6161f);

            weightsMinor.Add(notes[8], 4.56621f);
            weightsMinor.Add(notes[9], 1.93186f);
            weightsMinor.Add(notes[10], 7.37619f);
            weightsMinor.Add(notes[11], 1.75623f);
        }
        else if (keyDetectionProfile == KeyDetectionProfiles.BellmanBudge)
        {
            weightsMajor.Add("C", 16.80f);
            weightsMajor.Add("C#", 0.86f);
            weightsMajor.Add("D", 12.95f);
            weightsMajor.Add("D#", 1.41f);
            weightsMajor.Add("E", 13.49f);
            weightsMajor.Add("F", 11.93f);
            weightsMajor.Add("F#", 1.25f);
            weightsMajor.Add("G", 20.28f);
            weightsMajor.Add("G#", 1.80f);
            weightsMajor.Add("A", 8.04f);
            weightsMajor.Add("A#", 0.62f);
            weightsMajor.Add("B", 10.57f);

            weightsMinor.Add("C", 18.16f);
            weightsMinor.Add("C#", 0.69f);
            weightsMinor.Add("D", 12.99f);
            weightsMinor.Add("D#", 13.34f);
            weightsMinor.Add("E", 1.07f);
            weightsMinor.Add("F", 11.15f);
            weightsMinor.Add("F#", 1.38f);
            weightsMinor.Add("G", 21.07f);
            weightsMinor.Add("G#", 7.49f);
            weightsMinor.Add("A", 1.53f);
            weightsMinor.Add("A#", 0.92f);
            weightsMinor.Add("B", 10.21f);
        }
        else if (keyDetectionProfile == KeyDetectionProfiles.TemperleyKostkaPayne)
        {
            // This profile's values are all below 1, while others reach about 22. Rankings are
            // unaffected, because Correlate subtracts the mean weight and divides by the spread.
            weightsMajor.Add("C", 0.748f);
            weightsMajor.Add("C#", 0.060f);
            weightsMajor.Add("D", 0.488f);
            weightsMajor.Add("D#", 0.082f);
            weightsMajor.Add("E", 0.670f);
            weightsMajor.Add("F", 0.460f);
            weightsMajor.Add("F#", 0.096f);
            weightsMajor.Add("G", 0.715f);
            weightsMajor.Add("G#", 0.104f);
            weightsMajor.Add("A", 0.366f);
            weightsMajor.Add("A#", 0.057f);
            weightsMajor.Add("B", 0.400f);

            weightsMinor.Add("C", 0.712f);
            weightsMinor.Add("C#", 0.084f);
            weightsMinor.Add("D", 0.474f);
            weightsMinor.Add("D#", 0.618f);
            weightsMinor.Add("E", 0.049f);
            weightsMinor.Add("F", 0.460f);
            weightsMinor.Add("F#", 0.105f);
            weightsMinor.Add("G", 0.747f);
            weightsMinor.Add("G#", 0.404f);
            weightsMinor.Add("A", 0.067f);
            weightsMinor.Add("A#", 0.133f);
            weightsMinor.Add("B", 0.330f);
        }
        else if (keyDetectionProfile == KeyDetectionProfiles.KrumhanslKessler)
        {
            weightsMajor.Add(notes[0], 6.35f);
            weightsMajor.Add(notes[1], 2.23f);
            weightsMajor.Add(notes[2], 3.48f);
            weightsMajor.Add(notes[3], 2.33f);

            weightsMajor.Add(notes[4], 4.38f);
            weightsMajor.Add(notes[5], 4.09f);
            weightsMajor.Add(notes[6], 2.52f);
            weightsMajor.Add(notes[7], 5.19f);

            weightsMajor.Add(notes[8], 2.39f);
            weightsMajor.Add(notes[9], 3.66f);
            weightsMajor.Add(notes[10], 2.29f);
            weightsMajor.Add(notes[11], 2.88f);

            weightsMinor.Add(notes[0], 6.33f);
            weightsMinor.Add(notes[1], 2.68f);
            weightsMinor.Add(notes[2], 3.52f);
            weightsMinor.Add(notes[3], 5.38f);

            weightsMinor.Add(notes[4], 2.60f);
            weightsMinor.Add(notes[5], 3.53f);
            weightsMinor.Add(notes[6], 2.54f);
            weightsMinor.Add(notes[7], 4.75f);

            weightsMinor.Add(notes[8], 3.98f);
            weightsMinor.Add(notes[9], 2.69f);
            weightsMinor.Add(notes[10], 3.34f);
            weightsMinor.Add(notes[11], 3.17f);
        }
        else if (keyDetectionProfile == KeyDetectionProfiles.Simple)
        {
            weightsMajor.Add(notes[0], 2);
            weightsMajor.Add(notes[1], 0);
            weightsMajor.Add(notes[2], 1);
            weightsMajor.Add(notes[3], 0);

            weightsMajor.Add(notes[4], 1);
            weightsMajor.Add(notes[5], 1);
            weightsMajor.Add(notes[6], 0);
            weightsMajor.Add(notes[7], 2);

            weightsMajor.Add(notes[8], 0);
            weightsMajor.Add(notes[9], 1);
            weightsMajor.Add(notes[10], 0);
            weightsMajor.Add(notes[11], 1);

            weightsMinor.Add(notes[0], 2);
            weightsMinor.Add(notes[1], 0);
            weightsMinor.Add(notes[2], 1);
            weightsMinor.Add(notes[3], 1);

            weightsMinor.Add(notes[4], 0);
            weightsMinor.Add(notes[5], 1);
            weightsMinor.Add(notes[6], 0);
            weightsMinor.Add(notes[7], 2);

            weightsMinor.Add(notes[8], 1);
            weightsMinor.Add(notes[9], 0);
            weightsMinor.Add(notes[10], 0.5f);
            weightsMinor.Add(notes[11], 0.5f);
        }
    }
	
	/// <summary>
	/// Measures the level of the current output, then finds the strongest spectrum bin above
	/// threshold, refines its position, converts it to Hz, and counts its pitch class.
	/// </summary>
	void AnalyzeSound(){
		
		// Reads the most recent qSamples output samples of channel 0 of this AudioSource.
		audio.GetOutputData(samples, 0);
        int i;
		float sum = 0.0f;
		
		for (i = 0; i < qSamples; i++){
			sum +=  samples[i]*samples[i];
        }
        // For samples alternating 0.1 and -0.1, the mean square is 0.01 and the RMS is 0.1, which
        // is 0 dB with the default refValue.
        rmsValue = Mathf.Sqrt(sum / qSamples);
        // Silence gives an RMS of 0 and log10(0) is negative infinity, which the clamp turns into
        // -160.
        dbValue = 20 * Mathf.Log10(rmsValue / refValue);
        if (dbValue < -160)
            dbValue = -160;

        audio.GetSpectrumData(spectrum, 0, FFTWindow.BlackmanHarris);
        float maxV = 0;

        int maxN = 0;

        // The strict comparisons keep the first bin on ties. If no bin exceeds threshold, maxN
        // stays 0, the pitch becomes 0 and nothing is counted.
        for (i = 0; i < qSamples; i++)
        {
            if (spectrum[i] > maxV && spectrum[i] > threshold)
            {
                maxV = spectrum[i];
                maxN = i;
            }
        }

        float freqN = maxN;
        // Refines the peak position from its neighbours' ratios. With dL = 0.2 and dR = 0.8 the
        // peak moves 0.5 * (0.64 - 0.04) = 0.3 bins to the right. Edge bins are skipped because
        // they lack a neighbour on one side.
        if (maxN > 0 && maxN < qSamples - 1)
        {
            var dL = spectrum[maxN - 1] / spectrum[maxN];
            var dR = spectrum[maxN + 1] / spectrum[maxN];
            freqN += 0.5f * (dR * dR - dL * dL);
        }

        // At 48000 Hz and 1024 samples, a refined position of 10.3 gives 10.3 * 48000 / 1024 ≈
        // 482.8 Hz.
        pitchValue = freqN * AudioSettings.outputSampleRate / qSamples;

        if (pitchValue > 0)
        {
            noteNumerical = CalculateNote(pitchValue);
            // Guards the histogram index on its upper side before counting.
            if (noteNumerical < noteOccurences.Count)
                noteOccurences[noteNumerical] += 1;
        }
	}
	
	/// <summary>
	/// Stops recording and releases the current device; called on stop, on the second "r" press,
	/// and on a profile change.
	/// </summary>
	void End() {
		listening = false;
		Microphone.End(mic);
	}
	
	void OnGUI() {
        // All fixed offsets below are in the virtual coordinates from ScreenUtility, which also
        // supplies GUI.matrix.
        Vector2 virtualScreen = ScreenUtility.VirtualScreen;
        GUI.matrix = ScreenUtility.Matrix;
        GUI.skin = guiSkin;
        // While an overlay is open, the main controls are greyed out; the overlays set GUI.enabled
        // back to true before drawing themselves at the end.
        if (guiOn)
            GUI.enabled = true;
        else
            GUI.enabled = false;
        GUIStyle backgroundStyle = guiSkin.GetStyle("Background");
        GUIStyle micStyle = guiSkin.GetStyle("MicButton");
        GUIStyle listenStyle = guiSkin.GetStyle("ListenButton");
        GUIStyle helpStyle = guiSkin.GetStyle("HelpButton");
        GUIStyle smallStyle = guiSkin.GetStyle("SmallButton");
        GUIStyle returnStyle = guiSkin.GetStyle("ReturnButton");
        GUIStyle labelOne = guiSkin.GetStyle("KeyOne");
        GUIStyle labelTwo = guiSkin.GetStyle("KeyTwo");
        GUIStyle labelThree = guiSkin.GetStyle("KeyThree");
        GUIStyle sublabelOne = guiSkin.GetStyle("KeysubOne");
        GUIStyle sublabelTwo = guiSkin.GetStyle("KeysubTwo");
        GUIStyle sublabelThree = guiSkin.GetStyle("KeysubThree");
        GUI.Label(new Rect(0, 0, virtualScreen.x, virtualScreen.y), GUIContent.none, backgroundStyle);
        GUILayout.BeginArea(new Rect(0, 0, virtualScreen.x, virtualScreen.y));
        GUILayout.Space(362);
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        if (GUIToggleButton(ref micToggle, "", micStyle))
        {
            micOn = true;
            guiOn = false;
        }
        GUILayout.Space(400);
        if (GUIToggleButton(ref helpToggle, "", helpStyle))
        {
            helpOn = true;
            guiOn = false;
        }
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();

        GUILayout.Space(40);

        // Any entries mean CalculateKey has run, and it always leaves 24, so indices 0 to 3 exist.
        // The top four keys are shown only when the fourth-ranked correlation is positive.
        if (sortedCorrelations.Count > 0)
        {
            if (sortedCorrelations[3].Value > 0 && showResults)
            {
                GUILayout.Label(sortedCorrelations[0].Key, labelOne);
                // Maps a correlation from -1..1 to 0..100 percent; 0.6 gives (1.6 / 2) * 100 =
                // 80%.
                GUILayout.Label("Correlation: " + Mathf.Round((sortedCorrelations[0].Value + 1) / 2 * 100).ToString() + "%", sublabelOne);

                GUILayout.Space(20);

                GUILayout.Label(sortedCorrelations[1].Key, labelTwo);
                GUILayout.Label("Correlation: " + Mathf.Round((sortedCorrelations[1].Value + 1) / 2 * 100).ToString() + "%", sublabelTwo);

                GUILayout.Space(30);

                GUILayout.BeginHorizontal();

                GUILayout.Space(160);

                GUILayout.BeginVertical();
                GUILayout.Label(sortedCorrelations[2].Key, labelThree);
                GUILayout.Label("Correlation: " + Mathf.Round((sortedCorrelations[2].Value + 1) / 2 * 100).ToString() + "%", sublabelThree);
                GUILayout.EndVertical();

                GUILayout.Space(0);

                GUILayout.BeginVertical();
                GUILayout.Label(sortedCorrelations[3].Key, labelThree);
                GUILayout.Label("Correlation: " + Mathf.Round((sortedCorrelations[3].Value + 1) / 2 * 100).ToString() + "%", sublabelThree);
                GUILayout.EndVertical();

                GUILayout.Space(160);

                GUILayout.EndHorizontal();
            }
            else
            {
                // Reserves the same height as the results block, so the buttons below stay in
                // place when no results are shown.
                GUILayout.Space(560);
            }
        }
        else
        {
            GUILayout.Space(560);
        }

        GUILayout.Space(305);

        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        // A click on the already-selected button turns it off and still returns true;
        // SelectProfile then sets it back on and restarts with fresh tables.
        if (GUIToggleButton(ref weightsTog[0], "Aarden-Essen", smallStyle))
	        SelectProfile(0);
        if (GUIToggleButton(ref weightsTog[1], "Bellman-Budge", smallStyle))
        	SelectProfile(1);
        if (GUIToggleButton(ref weightsTog[2], "Simple", smallStyle))
        	SelectProfile(2);
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        if (GUIToggleButton(ref weightsTog[3], "Temperley-Kotska-Payne", smallStyle))
	        SelectProfile(3);
	    if (GUIToggleButton(ref weightsTog[4], "Krumhansl-Kessler", smallStyle))
	        SelectProfile(4);
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();

        GUIStyle moreGamesStyle = guiSkin.GetStyle("MoreGames");
        GUILayout.BeginHorizontal();
        if (GUILayout.Button("MORE FREE APPS", moreGamesStyle))
        {
            Playtomic.Log.CustomMetric("ClickedRevmobAdLink");
            Playtomic.Log.ForceSend();
            revmob.OpenAdLink();
        }
        if (GUILayout.Button("RATE THIS!", moreGamesStyle))
        {
            Playtomic.Log.CustomMetric("ClickedRate");
            Playtomic.Log.ForceSend();
            Application.OpenURL("market://details?id=com.veltelor.SongKeyFinder");
        }
        GUILayout.EndHorizontal();

        GUILayout.EndArea();

        // Centres the listen button horizontally using its style's fixed width.
        GUILayout.BeginArea(new Rect(virtualScreen.x / 2 - listenStyle.fixedWidth / 2, 340, virtualScreen.x, 400));

        // The first press starts a recording, and the next press stops it and begins the
        // countdown.
        if(GUIToggleButton(ref listenToggle, "", listenStyle))
        {
            if(!listening)
            {
                ShowBanner();
                Playtomic.Log.Play();
                Playtomic.Log.ForceSend();
                showResults = false;
                listenStart = Time.time;
                listening = true;
                analyzing = false;

                // A fresh histogram, so each recording counts only its own pitches.
                noteOccurences = new List<int>();
                for (int i = 0; i < 12; i++)
                {
                    noteOccurences.Add(0);
                }
                // Playback starts after a 0.4 s wait, by which time the clip below has been
                // assigned and the microphone has begun writing into it.
                StartCoroutine(SimulPlay());

                audio.clip = null;

                // A non-looping 120-second clip at the output sample rate; the microphone stops
                // filling it after 120 s.
                audio.clip = Microphone.Start(mic, false, 120, AudioSettings.outputSampleRate);
            }
            else
            {
                length = Time.time - listenStart;
                Playtomic.Log.LevelAverageMetric("AvgLength", "SampleLength(Sec)", length);
                Playtomic.Log.ForceSend();
                // Called before analyzeAds is set, so it can tell whether a countdown was already
                // running.
                StartAnalyzeAds();
                timeRemaining = 15f;
                analyzeAds = true;
                analyzeStart = Time.time;
                analyzing = true;
                // A fullscreen ad is shown only for recordings over 5 s, only when no video ad is
                // available, and only once fullScreenTimer has run out. videoFired is set so the
                // countdown shows its video wording for its first second.
                if (length > 5 && !((vungle.isVideoAvailable()) || (AdColony.IsVideoAvailable())) && fullScreenTimer <= 0)
                {
                    Playtomic.Log.CustomMetric("RevMobFullscreenCall");
                    Playtomic.Log.ForceSend();
                    fullScreenTimer = 1.0f;
                    videoFired = true;
                    revmob.ShowFullscreen();
                }
                End();
            }
        }

        GUILayout.EndArea();

        if (analyzeAds)
        {
            // The countdown is recomputed from analyzeStart on every OnGUI call while it runs.
            GUILayout.BeginArea(new Rect(50, 400, 1100, 500));

            if (timeRemaining > 0)
            {
                GUILayout.BeginHorizontal();
                GUILayout.FlexibleSpace();
                if (length >= 5 && length < 15)
                {
                    // The third condition keeps the video wording during the first second after a
                    // video or fullscreen ad request, even if availability changes meanwhile.
                    if ((vungle.isVideoAvailable()) || (AdColony.IsVideoAvailable()) || (((videoFired && (timeRemaining > 14)))))
                    {
                        // Maps a length of 5..15 s onto a 16..19 s countdown; a 10 s recording
                        // gives 16 + 5 * 0.3 = 17.5 s.
                        timeRemaining = ConvertRange(length, 5, 15, 16, 19) - (Time.time - analyzeStart);
                        GUILayout.Label("Analysis will take " + Mathf.CeilToInt(timeRemaining).ToString() + " sec. Here's a (very) short video while you wait.", smallStyle);
                        if (!videoFired)
                        {
                            StartCoroutine(StartVideoAds());
                        }
                    }
                    else
                    {
                        // A 10 s recording gives 8 + 3 * 0.5 = 9.5 s; below 7 s the mapping
                        // extrapolates, so 6 s gives 7.5 s.
                        timeRemaining = ConvertRange(length, 7, 15, 8, 12) - (Time.time - analyzeStart);
                        GUILayout.Label("Analysis will take " + Mathf.CeilToInt(timeRemaining).ToString() + " sec.", smallStyle);
                    }
                }
                else if (length >= 15)
                {
                    // length / 3 + (15 - length / 3) equals 15, so any recording of 15 s or more
                    // counts down from 15 s.
                    timeRemaining = length / 3 + (15 - length / 3) - (Time.time - analyzeStart);
                    if ((vungle.isVideoAvailable()) || (AdColony.IsVideoAvailable()) || ((videoFired && (timeRemaining > 14))))
                    {
                        GUILayout.Label("Full analysis will take " + Mathf.CeilToInt(length).ToString() +
                                                  " sec. You'll start to see results in " + Mathf.CeilToInt(timeRemaining).ToString() +
                                                  " sec. Here's a (very) short video while you wait.", smallStyle);
                        if (!videoFired)
                        {
                            StartCoroutine(StartVideoAds());
                        }
                    }
                    else
                    {
                        GUILayout.Label("Full analysis will take " + Mathf.CeilToInt(length).ToString() +
                                                  " sec. You'll start to see results in " + Mathf.CeilToInt(timeRemaining).ToString() +
                                                  " sec.", smallStyle);
                    }
                }
                else
                {
                    // For recordings under 5 s the value is the time elapsed since the countdown
                    // began.
                    timeRemaining = Time.time - analyzeStart;
                    GUILayout.Label("Analysis will take " + Mathf.CeilToInt(timeRemaining).ToString() + " sec.", smallStyle);
                }
                GUILayout.FlexibleSpace();
                GUILayout.EndHorizontal();
            }
            else
            {
                // The countdown is over: results are shown and the key and profile are logged.
                videoFired = false;
                analyzeAds = false;
                analyzing = false;
                showResults = true;
                // With an empty or flat histogram every correlation is 0/0, which is NaN; !(Value
                // > 0) is true for NaN as well as for zero and negative values.
                if (!(sortedCorrelations[0].Value > 0))
                    Playtomic.Log.LevelCounterMetric("TooQuiet", "Yes");
                else
                    Playtomic.Log.LevelCounterMetric("TooQuiet", "No");
                Playtomic.Log.LevelCounterMetric("Keys", key);
                Playtomic.Log.LevelCounterMetric("DetectionProfiles", "_" + keyDetectionProfile.ToString());
                Playtomic.Log.ForceSend();
            }
            GUILayout.EndArea();
        }

        if (showResults)
        {
            // Reports a quiet sample when the fifth-ranked correlation is not positive and no
            // recording or analysis is under way.
            if (!(sortedCorrelations[4].Value > 0) && !analyzing && !listening)
            {
                GUI.Label(new Rect(virtualScreen.x / 2 - 350, 200, 700, 150), "AUDIO SAMPLE WAS TOO QUIET\nPLEASE TRY AGAIN", smallStyle);
            }
        }
        if (listening && !analyzing)
        {
            GUI.Label(new Rect(virtualScreen.x / 2 - 350, 200, 700, 150), "LISTENING...", smallStyle);
        }
        if (analyzing)
        {
            GUI.Label(new Rect(virtualScreen.x / 2 - 350, 200, 700, 150), "ANALYZING...", smallStyle);
        }

        // Overlays are drawn last so they appear above the main screen.
        if (micOn)
        {
            GUI.enabled = true;
            MicSelect(virtualScreen);
        }

        if (helpOn)
        {
            GUI.enabled = true;
            HelpWindow(virtualScreen);
        }
	}

    /// <summary>
    /// Tracks the analysis state, handles keyboard shortcuts, and runs the analysis and key ranking
    /// every frame.
    /// </summary>
    void Update()
    {
        oldAnalyzing = newAnalyzing;
        newAnalyzing = analyzing;

        // Keeps falling below zero until a fullscreen ad resets it.
        fullScreenTimer -= Time.deltaTime;

        // The listen button's countdown logs these itself when it ends, so its analysis is not
        // logged here.
        if (oldAnalyzing && !newAnalyzing && !analyzeAds && !showResults)
        {
            Playtomic.Log.LevelCounterMetric("Keys", key);
            Playtomic.Log.LevelCounterMetric("DetectionProfiles", "_" + keyDetectionProfile.ToString());
            Playtomic.Log.ForceSend();
        }

        // Outside a recording, analyzing follows the level: any sound above the floor sets it, and
        // silence clears it.
        if (dbValue > -160)
        {
            if (!listening)
                analyzing = true;
        }
        else
            analyzing = false;

        // "p" replays the current clip through the source, which the per-frame analysis then picks
        // up.
        if (Input.GetKeyDown("p"))
        {
            audio.Play();
        }
        // "r" starts and stops a recording without the countdown, ads or logging, and records at a
        // fixed 44100 Hz.
        if (Input.GetKeyDown("r"))
        {
            if (!listening)
            {
                listening = true;

                noteOccurences = new List<int>();
                for (int i = 0; i < 12; i++)
                {
                    noteOccurences.Add(0);
                }
                StartCoroutine(SimulPlay());
                audio.clip = null;
                audio.clip = Microphone.Start(mic, false, 120, 44100);
            }
            else
            {
                End();
            }
        }
        if (Input.GetKeyDown("s"))
            Microphone.End("Samson C01U");
        // The analysis runs every frame in any state, so the histogram grows whenever the source
        // plays, and the key is recomputed from the counts so far.
        AnalyzeSound();
        CalculateKey();
        if (display)
            display.text =
                "RMS: " + rmsValue.ToString("F2") +
                " (" + dbValue.ToString("F1") + " dB)\n" +

                "Pitch: " + pitchValue.ToString("F0") + " Hz\n" +
                "Note: " + notes[noteNumerical] + "\n";
    }
	
	/// <summary>
	/// Counts semitones above 16.35 Hz and reduces them modulo 12. For 440 Hz: 12 * log2(440 /
	/// 16.35) ≈ 57.0, and 57 % 12 = 9, which is "A". Rounding comes after the modulo, so 11.6
	/// rounds to 12, which wraps to 0.
	/// </summary>
	int CalculateNote(float pitchValue) {
        int note = Mathf.RoundToInt(((Mathf.Log(pitchValue / 16.35f) / Mathf.Log(kTwelvthRoot)) % 12));
        if (note == 12)
            note = 0;

		return note;
	}
	
	/// <summary>
	/// Scores every key against the current histogram and keeps the ranking in sortedCorrelations,
	/// with the best key and its percentage in key and certainty.
	/// </summary>
	void CalculateKey(){
		float avgFreqs = (float)noteOccurences.Average();
		float avgWeightsMajor = weightsMajor.Values.Average();
		float avgWeightsMinor = weightsMinor.Values.Average();
		
		Correlate("Major", weightsMajor, avgWeightsMajor, avgFreqs);
		Correlate("Minor", weightsMinor, avgWeightsMinor, avgFreqs);

		// An ascending sort followed by Reverse gives descending order; float.CompareTo places NaN
		// below every number, so NaN entries end up last.
		sortedCorrelations = correlations.ToList();
        sortedCorrelations.Sort((firstPair, nextPair) =>
        {
            return firstPair.Value.CompareTo(nextPair.Value);
        }
        );
        sortedCorrelations.Reverse();
		
		key = sortedCorrelations[0].Key;
		// A top correlation of 0.5 gives (1.5 / 2) * 100 = 75.
		certainty = Mathf.Round((sortedCorrelations[0].Value + 1) / 2 * 100);
	}
	
	/// <summary>
	/// For each of the twelve tonics, computes the Pearson correlation between the pitch-class
	/// histogram and the profile rotated so that its first weight falls on that tonic. The result
	/// lies in -1..1, or is NaN when every count is the same.
	/// </summary>
	void Correlate(string tonality, Dictionary<string, float> weights, float avgWeight, float avgFrequency)
    {
        for (int i = 0; i < 12; i++)
        {
            string noteName = notes[i];
            string pairName = noteName + " " + tonality;
            List<float> listDifFreqs = new List<float>();
            List<float> listSquaredFreqs = new List<float>();
            List<float> listSquaredWeights = new List<float>();
            for (int j = 0; j < 12; j++)
            {
                // Rotation example: for tonic G (i = 7) and note D (j = 2), noteIndex = -5 + 12 =
                // 7, so D receives the weight stored under "G", the one seven semitones above the
                // tonic.
                int noteIndex = j - i;
                if (noteIndex < 0)
                    noteIndex += 12;

                float noteFrequency = noteOccurences[j];
                float thisWeight = weights[notes[noteIndex]];

                listDifFreqs.Add((noteFrequency - avgFrequency) * (thisWeight - avgWeight));
                listSquaredFreqs.Add(Mathf.Pow((noteFrequency - avgFrequency), 2));
                listSquaredWeights.Add(Mathf.Pow((thisWeight - avgWeight), 2));
            }
            float sumDifFreqs = listDifFreqs.Sum();
            float sumSquaredFreqs = listSquaredFreqs.Sum();
            float sumSquaredWeights = listSquaredWeights.Sum();

            // When all counts equal the average, including all zeros, both numerator and
            // denominator are 0 and the result is NaN.
            float correlation = sumDifFreqs / (Mathf.Sqrt(sumSquaredFreqs) * Mathf.Sqrt(sumSquaredWeights));

            if (!correlations.ContainsKey(pairName))
            {
                correlations.Add(pairName, correlation);
            }
            else
            {
                correlations[pairName] = correlation;
            }
        }
    }
	
	/// <summary>
	/// For each entry in rankings, divides the product of its frequency and weight deviations by
	/// the root of their summed squares, and stores the result under that entry's name plus
	/// tonality. Weights are looked up by the entry's NoteName, so that name must exist in the
	/// table.
	/// </summary>
	void PerformCorrelation(string tonality, Dictionary<string, float> weights, float avgWeight, float avgFrequency){
		
		
		for (int i = 0; i < rankings.Count; i++){
			string noteName = rankings[i].NoteName;
			string pairName = noteName + " " + tonality;
			float noteFrequency = rankings[i].NoteFrequency;
			float thisWeight = weights[noteName];
			
			float correlation = (noteFrequency - avgFrequency) * (thisWeight - avgWeight) / Mathf.Sqrt(Mathf.Pow((noteFrequency - avgFrequency),2) + Mathf.Pow((thisWeight - avgWeight),2));
			
			if (!correlations.ContainsKey(pairName)){
				correlations.Add(pairName, correlation);
			}
			else{
				correlations[pairName] = correlation;
			}
		}
	}

    /// <summary>
    /// Starts playback 0.4 s after being started, so the source plays the clip assigned in the same
    /// frame.
    /// </summary>
    IEnumerator SimulPlay()
    {
        yield return new WaitForSeconds(0.4f);
        audio.Play();
    }

    /// <summary>
    /// Lists every microphone as a button. The area height grows 80 units per device, so three
    /// devices give 340.
    /// </summary>
    void MicSelect(Vector2 virtualScreen)
    {
        GUIStyle scrollBGStyle = guiSkin.GetStyle("ScrollBG");
        GUIStyle buttonStyle = guiSkin.GetStyle("MicSelectButton");
        GUILayout.BeginArea(new Rect(virtualScreen.x / 2 - 450, 300, virtualScreen.x, Microphone.devices.Length * 80 + 100));
        scrollPos = GUILayout.BeginScrollView(scrollPos, scrollBGStyle, GUILayout.Width(900));
        for (int i = 0; i < Microphone.devices.Length; i++)
        {
            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();

            string name = Microphone.devices[i];
            if (GUILayout.Button(name, buttonStyle))
            {
                // The chosen name is used by the next Microphone.Start or End call; choosing
                // closes the overlay and re-enables the main controls.
                mic = name;
                micToggle = false;
                micOn = false;
                guiOn = true;
            }
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();
        }
        GUILayout.EndScrollView();
        GUILayout.EndArea();
    }

    /// <summary>
    /// Shows the troubleshooting and profile text in a scrolling area; its return button closes the
    /// overlay and re-enables the main controls.
    /// </summary>
    void HelpWindow(Vector2 virtualScreen)
    {
        GUIStyle scrollBGStyle = guiSkin.GetStyle("ScrollBG");
        GUIStyle helpTextStyle = guiSkin.GetStyle("HelpText");
        GUIStyle buttonStyle = guiSkin.GetStyle("ReturnButton");
        GUILayout.BeginArea(new Rect(virtualScreen.x / 2 - 550, 50, virtualScreen.x, 1700));
        scrollPos = GUILayout.BeginScrollView(scrollPos, scrollBGStyle, GUILayout.Width(1100));
        GUILayout.Label("TROUBLESHOOTING\n" +
                         "This tool works best with sine wave notes and gets slightly less accurate as more polyphony is added. Keep background noise to a minimum; " +
                         "the louder the melody, the better. You can also try playing or singing a single melody, from which the Song Key Finder can more easily pick out pitches. " +
                         "Finally, you can try changing the key detection profile in the Advanced section at the bottom of the main screen.\n\n" +
                         "KEY DETECTION PROFILES\n" +
                         "There are five profiles to choose from at the bottom of the main screen. They are all similar, but some tend to err slightly in different ways. " +
                         "You can play with these profiles if your results are unsatisfactory.\n\n" +
                         "AARDEN-ESSEN - Can sometimes identify the key's subdominant as its tonic.\n\n" +
                         "BELLMAN-BUDGE - No strong abberations.\n\n" +
                         "SIMPLE - Very rough; gets more accurate with longer samples.\n\n" +
                         "TEMPERLEY-KOTSKA-PAYNE - Can often identify the key's relative major as the tonic when key is minor. This results in more accurate results " +
                         "in the case of major keys.\n\n" +
                         "KRUMHANSL-KESSLER - Can often identify the key's dominant as its tonic.", helpTextStyle);
        GUILayout.Space(40);
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        if (GUILayout.Button("RETURN TO MENU", buttonStyle))
        {
            helpToggle = false;
            helpOn = false;
            guiOn = true;
        }
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
        GUILayout.Space(20);
        GUILayout.EndScrollView();
        GUILayout.EndArea();
    }

    /// <summary>
    /// Acts like a radio button: stops any recording, leaves only the chosen flag set, and maps the
    /// index onto the enum in declaration order. Clearing listenToggle and showResults sends the
    /// next press back to start; the tables are then rebuilt and the histogram is zeroed.
    /// </summary>
    void SelectProfile(int p)
    {
        End();
        for (int i = 0; i < 5; i++)
        {
            if (i == p)
                weightsTog[i] = true;
            else
                weightsTog[i] = false;
        }
        if (p == 0)
            keyDetectionProfile = KeyDetectionProfiles.AardenEssen;
        if (p == 1)
            keyDetectionProfile = KeyDetectionProfiles.BellmanBudge;
        if (p == 2)
            keyDetectionProfile = KeyDetectionProfiles.Simple;
        if (p == 3)
            keyDetectionProfile = KeyDetectionProfiles.TemperleyKostkaPayne;
        if (p == 4)
            keyDetectionProfile = KeyDetectionProfiles.KrumhanslKessler;
        listenToggle = false;
        showResults = false;
        PopulateWeightValues();
    }

    /// <summary>
    /// Marks the video as requested at once, so repeated OnGUI calls don't start this again. After
    /// 2 s it plays from the first provider that reports a video.
    /// </summary>
    IEnumerator StartVideoAds()
    {
        Playtomic.Log.CustomMetric("VideoAdCall");
        Playtomic.Log.ForceSend();
        videoFired = true;
        yield return new WaitForSeconds(2);
        // Shifting the start 15 s earlier takes 15 s off the countdown; 17.5 s remaining at the
        // request is 15.5 s after the wait and 0.5 s after the shift.
        analyzeStart -= 15;
        if (AdColony.IsVideoAvailable())
        {
            Playtomic.Log.CustomMetric("AdColonyCall");
            Playtomic.Log.ForceSend();
            AdColony.ShowVideoAd();
        }
        else if (vungle.isVideoAvailable())
        {
            Playtomic.Log.CustomMetric("VungleCall");
            Playtomic.Log.ForceSend();
            vungle.displayAdvert();
        }
    }

    /// <summary>
    /// After one second, moves analyzeStart 15 s earlier, cutting 15 s from any countdown based on
    /// it.
    /// </summary>
    IEnumerator CountdownCompensation()
    {
        yield return new WaitForSeconds(1);
        analyzeStart -= 15f;
    }

    /// <summary>
    /// Clears videoFired only when no countdown is running, so a new countdown can request a video
    /// while one already running cannot request a second.
    /// </summary>
    void StartAnalyzeAds()
    {
        if (!analyzeAds)
        {
            videoFired = false;
        }
    }

    /// <summary>
    /// Maps linearly without clamping; ConvertRange(10, 5, 15, 16, 19) = 16 + 5 * (3 / 10) = 17.5.
    /// The scale is computed in double before the result is cast back to float.
    /// </summary>
    float ConvertRange(float value, float originalStart, float originalEnd, float newStart, float newEnd)
    {
        var scale = (double)(newEnd - newStart) / (originalEnd - originalStart);
        return (float)(newStart + ((value - originalStart) * scale));
    }

    void ShowBanner()
    {
        ShowAds();
    }

    void HideBanner()
    {
        HideAds();
    }

    /// <summary>
    /// Calls a static ShowAds through the current Android activity object obtained from
    /// UnityPlayer.
    /// </summary>
    public void ShowAds()
    {
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject overlayLayout = jc.GetStatic<AndroidJavaObject>("currentActivity");
        overlayLayout.CallStatic("ShowAds");
    }

    public void HideAds()
    {
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject overlayLayout = jc.GetStatic<AndroidJavaObject>("currentActivity");
        overlayLayout.CallStatic("HideAds");
    }

    /// <summary>
    /// Passes the two position strings to the activity's SetPosition, then shows the banner.
    /// </summary>
    private void CreateAd(string xZone, string yZone)
    {
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject overlayLayout = jc.GetStatic<AndroidJavaObject>("currentActivity");
        overlayLayout.CallStatic("SetPosition", new string[] { xZone, yZone });
        overlayLayout.CallStatic("ShowAds");
    }

    /// <summary>
    /// Declaration order matches the indices used by weightsTog and SelectProfile, 0 to 4.
    /// </summary>
    public enum KeyDetectionProfiles
    {
        AardenEssen,
        BellmanBudge,
        Simple,
        TemperleyKostkaPayne,
        KrumhanslKessler
    }

    /// <summary>
    /// Pairs a note number and a count with a note name; Start fills rankings with these, and
    /// PerformCorrelation reads them.
    /// </summary>
    public class RankElement
    {
        public int NoteNumber;
        public int NoteFrequency;
        public string NoteName = "X";
        public RankElement(int noteNumber, int noteFrequency, string noteName)
        {
            NoteNumber = noteNumber;
            NoteFrequency = noteFrequency;
            NoteName = noteName;
        }
    }
}
