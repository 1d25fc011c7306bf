using CalmScript;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace FirstStep
{
    /// <summary>
    /// Home button.
    /// </summary>
    public class HomeButton : MonoBehaviour
    {
        /// <summary>
        /// Animator used for showing and hidding the button.
        /// </summary>
        [SerializeField]
        private Animator animator;

        /// <summary>
        /// Button component.
        /// </summary>
        [SerializeField]
        private Button button;

        /// <summary>
        /// Exit menu instance.
        /// </summary>
        [SerializeField]
        private ExitMenu exitMenu;

        /// <summary>
        /// Name of the animator parameter used for displaying the button.
        /// </summary>
        [SerializeField]
        private string animatorShowPropertyName = "enable";

        /// <summary>
        /// After clicking the button, this indicates how long until it may be clicked again.
        /// </summary>
        [SerializeField]
        private float buttonDisableTime = 2.0f;

        /// <summary>
        /// Sound played when the button is clicked.
        /// </summary>
        [SerializeField]
        private AudioClip clickSound;

        /// <summary>
        /// Indicates if the game supports a belly app menu.
        /// </summary>
        private bool hasHomeScreen;

        /// <summary>
        /// Indicates if the home button is currently shown.
        /// </summary>
        private bool isButtonShown;

        /// <summary>
        /// Indicates if the button should show a back button instead of a home button.
        /// </summary>
        private bool showBackButton;

        /// <summary>
        /// Time of day, in seconds, when the button is available for clicking.
        /// </summary>
        private float buttonDisabledUntilTime;

        /// <summary>
        /// The audio source component.
        /// </summary>
        private AudioSource audioSource;

        /// <summary>
        /// Script actor that receives the back event while the back button is shown.
        /// </summary>
        [SerializeField]
        private string actorName = "GUI Actor";

        /// <summary>
        /// Event name sent to that actor in back mode.
        /// </summary>
        [SerializeField]
        private string actorEventName = "ProductButtonInput";

        /// <summary>
        /// Gets or sets a value indicating if the belly app home screen is addvaible.
        /// </summary>
        public bool HasHomeScreen
        {
            get
            {
                return this.hasHomeScreen;
            }

            set
            {
                // Every assignment re-evaluates visibility, even when the value is unchanged.
                this.hasHomeScreen = value;

                this.EvaluateVisibility();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating if the button should show a back or home button.
        /// </summary>
        public bool ShowBackButton
        {
            get
            {
                return this.showBackButton;
            }

            set
            {
                // Repeated assignments of the same value are ignored, so the cooldown below is not
                // restarted.
                if (this.showBackButton == value)
                {
                    return;
                }

                this.showBackButton = value;
                this.EvaluateVisibility();

                if (!this.showBackButton)
                {
                    // Disable the button for some seconds
                    // so that the user can't just press it over and over.
                    // This avoids having to deal with issues regarding previous
                    // animations still playing when they switch over to the new one.
                    this.buttonDisabledUntilTime = Time.unscaledTime + this.buttonDisableTime;
                }
            }
        }

        /// <summary>
        /// Called when the script starts running.
        /// </summary>
        private void Start()
        {
            // Finding the menu first lets it set HasHomeScreen before visibility is evaluated.
            this.TryFindExitMenu();

            // Start evaluates even with no menu, so on quit-capable platforms the button still
            // shows.
            this.EvaluateVisibility();

            this.SetupAudioSource();
        }

        /// <summary>
        /// Attempts to find a reference to the exit menu if it doesn't have one.
        /// </summary>
        private void TryFindExitMenu()
        {
            if (this.exitMenu != null)
            {
                return;
            }

            GameBaseInstance gameBase = GameBaseInstance.Instance;
            if (gameBase == null)
            {
                Debug.LogError("There is no game base instance!");
                return;
            }

            // Includes inactive children, so a menu that starts hidden is still found.
            this.exitMenu = gameBase.GetComponentInChildren<ExitMenu>(true);

            if (this.exitMenu != null)
            {
                // Registering here makes the menu push the launcher state back through
                // HasHomeScreen.
                this.exitMenu.HomeButton = this;
            }
            else
            {
                Debug.LogError("Could not find the exit menu!");
            }
        }

        /// <summary>
        /// Evaluates if the given home button should be visible or not. If it
        /// should be visible then ShowButton() gets called, otherwise HideButton()
        /// gets called.
        /// </summary>
        private void EvaluateVisibility()
        {
            // The button is visible if any of back mode, a launcher or quit support applies; on
            // iPhone or tvOS without a launcher and outside back mode it hides.
            if ((this.showBackButton || this.hasHomeScreen ||
                ExitMenu.AllowUserQuit))
            {
                this.ShowButton();
            }
            else
            {
                this.HideButton();
            }
        }

        /// <summary>
        /// Shows the home button by setting the corresponding value on the animator.
        /// </summary>
        private void ShowButton()
        {
            // Only show once.
            if (this.isButtonShown)
            {
                return;
            }

            this.isButtonShown = true;

            // Interactable is not set here; it is enabled from OnButtonVisible when the show
            // animation reaches that point.
            this.animator.SetBool(this.animatorShowPropertyName, true);
        }

        /// <summary>
        /// Hides the home button by setting the corresponding value on the animator.
        /// </summary>
        private void HideButton()
        {
            // Only hide once.
            if (!this.isButtonShown)
            {
                return;
            }

            this.isButtonShown = false;

            this.animator.SetBool(this.animatorShowPropertyName, false);
            // Hiding disables input at once instead of waiting for the animation.
            this.button.interactable = false;
        }

        /// <summary>
        /// Called from the animation when the button is visible.
        /// </summary>
        private void OnButtonVisible()
        {
            // Invoked by an animation event, which is why it can stay private.
            this.button.interactable = true;
        }

        /// <summary>
        /// Called when the button is pressed.
        /// </summary>
        public void OnClick()
        {
            // Not yet available for clicking again.
            if (this.buttonDisabledUntilTime > Time.unscaledTime)
            {
                // Only the cooldown started when back mode ends blocks clicks here.
                return;
            }

            if (this.clickSound != null && this.audioSource != null)
            {
                this.audioSource.PlayOneShot(this.clickSound);
            }

            // Just in case it's not yet found.
            this.TryFindExitMenu();

            if (this.showBackButton)
            {
                // This is a bit heavy, if only one story is running this is over the top.
                IEnumerable<Script> scripts = Script.LoadedScripts;
                // Every loaded script that has the named actor gets the event, so several stories
                // can react to one click.
                foreach (Script activeScript in scripts)
                {
                    ScriptActor gui = activeScript.FindActor(this.actorName);
                    if (gui != null)
                    {
                        gui.SendEvent(this.actorEventName);
                    }
                }
            }
            else if (this.hasHomeScreen)
            {
                // Back mode wins over the launcher, and the launcher over the exit dialog,
                // matching the order in EvaluateVisibility.
                if (this.exitMenu != null)
                {
                    this.exitMenu.DisplayLauncherDialog();
                }
                else
                {
                    Debug.LogError("Unable to display launcher dialog without a reference to the exit menu!");
                }
            }
            else if (ExitMenu.AllowUserQuit)
            {
                if (this.exitMenu != null)
                {
                    this.exitMenu.DisplayExitDialog();
                }
                else
                {
                    Debug.LogError("Unable to display launcher dialog without a reference to the exit menu!");
                }
            }
        }

        /// <summary>
        /// Setups the audio source.
        /// </summary>
        private void SetupAudioSource()
        {
            this.audioSource = this.GetComponent<AudioSource>();

            if (this.audioSource == null)
            {
                this.audioSource = this.gameObject.AddComponent<AudioSource>();
            }

            // 2D sound.
            this.audioSource.spatialBlend = 0.0f;

            this.audioSource.loop = false;
            this.audioSource.playOnAwake = false;

            if (this.audioSource.isPlaying)
            {
                this.audioSource.Stop();
            }
        }
    }
}
