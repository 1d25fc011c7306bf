/*
 * Loads the next scene in the background during a splash and lets script nodes control when it
 * appears. Splash starts the async load with activation held back, and LevelActivateEvent releases
 * it. SplashReadyNode waits on Ready, and SplashFadeScreenNode fades a color's alpha to zero over
 * a set time, firing onTick at each step. The splash's parent object survives scene changes until
 * LastSplashCompletedEvent destroys it.
 */
using UnityEngine;
using CalmScript;

public class Splash : MonoBehaviour 
{
	private AsyncOperation nextSceneLoading;

	[SerializeField] private int nextSceneIndex = 1;

	public bool Ready
	{
		get
		{
			// AsyncOperation.isDone stays false while allowSceneActivation is false, so Ready only
			// becomes true after LevelActivateEvent.
			return nextSceneLoading != null && nextSceneLoading.isDone;
		}
	}

	void Start()
	{
		// The parent, not just this object, is kept, so the whole splash hierarchy outlives the
		// scene load.
		DontDestroyOnLoad( gameObject.transform.parent.gameObject );
		nextSceneLoading = Application.LoadLevelAsync( nextSceneIndex );
		nextSceneLoading.allowSceneActivation = false;
	}

	public void LevelActivateEvent()
	{
		if ( nextSceneLoading != null )
		{
			nextSceneLoading.allowSceneActivation = true;
		}
	}

	public void LastSplashCompletedEvent()
	{
		DestroyObject( gameObject.transform.parent.gameObject );
	}
}

[ScriptNode( "JALVIBEX/Splash/Fade Color Alpha", "Fade from current color alpha to 0 alpha" )]
public class SplashFadeScreenNode : ScriptAction
{
	private float fadeTime = 0f;
	private float elapsedTime = 0f;

	private bool fading = false;
	
	[ScriptPort( "sourceColor", "Color to fade from" )] InputPort<Color> sourceColorPort = new InputPort<Color>();
	[ScriptPort( "resultColor", "Current faded color" )] OutputPort<Color> resultColorPort = new OutputPort<Color>();
	[ScriptPort( "fadeTime", "Time to fade" )] InputPort<float> fadeTimePort = new InputPort<float>();
	[ScriptPort( "onTick", "Triggered each time the color has been changed." )] TriggerPort onTickTrigger = new TriggerPort();

	private Color sourceColor = Color.white;
	private Color destinationColor = Color.white;
	
	public override void Update( float dt )
	{
		base.Update( dt );

		if ( fading )
		{
			elapsedTime += dt;

			// Example: fadeTime 2 and elapsedTime 0.5 give progress 0.25, so alpha is 0.75 of the
			// source alpha.
			float progress = elapsedTime / fadeTime;
			progress = Mathf.Clamp01( progress );
			
			Color color = Color.Lerp( sourceColor, destinationColor, progress );
			resultColorPort.Value = color;
			onTickTrigger.Trigger( CurrentExecutor );

			if ( elapsedTime >= fadeTime )
			{
				fading = false;
				SetAsDone();
			}
		}
	}

	protected override void OnExecuted()
	{
		if ( fading )
		{
			// Update runs on the same thread, so waiting here for the prev color fade would never
			// end: it is ended here, and the new fade starts over from its own source color.
			fading = false;
		}

		sourceColor = sourceColorPort.GetValue();
		fadeTime = fadeTimePort.GetValue();
		elapsedTime = 0f;

		// Only alpha changes: the destination is the source color with alpha 0.
		destinationColor = sourceColor;
		destinationColor.a = 0f;

		fading = true;
	}
}

[ScriptNode( "JALVIBEX/Splash/Wait for Load", "Wait until the next scene is ready" )]
public class SplashReadyNode : ScriptAction
{
	Splash splash = null;

	[ScriptPort( "splash", "Splash component" )] InputPort<Splash> splashPort = new InputPort<Splash>();
	
	public override void Update( float dt )
	{
		base.Update( dt );

		// Polled every update, this completes the action once the scene load reports Ready.
		if ( splash != null && splash.Ready )
		{
			SetAsDone();
		}
	}

	protected override void OnExecuted()
	{
		splash = splashPort.GetValue();
		if ( splash == null )
		{
			// Failing here is deliberate, because Update would otherwise wait forever on a null splash.
			throw new System.Exception( "splash is null" );
		}
	}
}
