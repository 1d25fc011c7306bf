using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UrlSchemePlugin;

namespace FirstStep
{
    /// <summary>
    /// Exit menu displayed on Android platform.
    /// </summary>
    public class ExitMenu : MonoBehaviour
    {
        /// <summary>
        /// URL query used for belly app launcher.
        /// </summary>
        private static string LauncherUrlScheme = "com.galdevel.learnandplay.launcher";

        /// <summary>
        /// Text displayed to inform user about a launcher application existing.
        /// </summary>
        [SerializeField]
        private string launcherMessage = "SET_THIS";

        /// <summary>
        /// Exit dialog object.
        /// </summary>
        [SerializeField]
        private GameObject exitDialog;

        /// <summary>
        /// Launcher dialog object.
        /// </summary>
        [SerializeField]
        private GameObject launcherDialog;

        /// <summary>
        /// Home button that triggers this menu.
        /// </summary>
        [SerializeField]
        private HomeButton homeButton;

        /// <summary>
        /// Selectable played by default in the exit dialog.
        /// </summary>
        [SerializeField]
        private Selectable defaultExitSelectable;

        /// <summary>
        /// Selectable played by default in the launcher dialog.
        /// </summary>
        [SerializeField]
        private Selectable defaultLauncherSelectable;

        /// <summary>
        /// Sound played when the user clicks a button.
        /// </summary>
        [SerializeField]
        private AudioClip buttonClickSound;

        /// <summary>
        /// The previous selectable before showing the dialog.
        /// </summary>
        private Selectable previousSelectable;

        /// <summary>
        /// Indicates if the exit dialog is open.
        /// </summary>
        private bool exitDialogOpen;

        /// <summary>
        /// Indicates if the launcher dialog is open.
        /// </summary>
        private bool launcherDialogOpen;

        /// <summary>
        /// The audio source used for playing sounds.
        /// </summary>
        private AudioSource audioSource;

        /// <summary>
        /// Indicates if it makes sense to allow the user to quit the application.
        /// </summary>
        public static bool AllowUserQuit
        {
            // Quitting is offered everywhere except iPhone and tvOS players.
            get
            {
                return (Application.platform != RuntimePlatform.IPhonePlayer &&
                    Application.platform != RuntimePlatform.tvOS);
            }
        }

        /// <summary>
        /// Gets or sets the HomeButton component reference.
        /// </summary>
        public HomeButton HomeButton
        {
            get
            {
                return this.homeButton;
            }

            // Assigning a button also tells it right away whether the launcher is installed, which
            // drives its visibility.
            set
            {
                this.homeButton = value;

                if (this.homeButton != null)
                {
                    this.homeButton.HasHomeScreen = this.IsLauncherInstalled();
                }
            }
        }

        /// <summary>
        /// Called upon initialization.
        /// </summary>
        private void Awake()
        {
            // Called before any launcher query in this class.
            UrlScheme.Initialize();

            // Starting flags match how the dialogs were left in the scene, so a dialog already
            // active counts as open.
            this.exitDialogOpen = this.exitDialog.activeSelf;
            this.launcherDialogOpen = this.launcherDialog.activeSelf;

            if (this.homeButton != null)
            {
                // A null reference is allowed here; HomeButton assigns itself later through the
                // property.
                this.homeButton.HasHomeScreen = this.IsLauncherInstalled();
            }

            this.SetupAudioSource();
        }

        /// <summary>
        /// Called every frame.
        /// </summary>
        private void Update()
        {
            // Toggle the exit dialog when on Android.
            if (AllowUserQuit && Input.GetKeyDown(KeyCode.Escape))
            {
                // Escape first opens the exit dialog; a second Escape while it is open quits
                // instead of closing it.
                if (!this.exitDialogOpen)
                {
                    // DisplayExitDialog saves the selection again, so this call is repeated before
                    // the dialog changes selection.
                    this.SavePreviousSelectable();
                    this.DisplayExitDialog();
                }
                else
                {
                    this.ExitApplication();
                }
            }
        }

        /// <summary>
        /// Queries if the Belly launcher is installed.
        /// </summary>
        /// <returns>True if the belly launcher is installed, false otherwise.</returns>
        private bool IsLauncherInstalled()
        {
            return UrlScheme.HasInstalled(LauncherUrlScheme);
        }

        /// <summary>
        /// Displays the exit or launcher dialog depending on platform
        /// and whether a launcher is installed.
        /// </summary>
        public void HomeButtonOnClick()
        {
            this.PlayButtonClickSound();

            // The launcher dialog takes priority; without a launcher, platforms that forbid
            // quitting show nothing beyond the click sound.
            if (this.IsLauncherInstalled())
            {
                this.DisplayLauncherDialog();
            }
            else if (!ExitMenu.AllowUserQuit)
            {
                return;
            }
            else
            {
                this.DisplayExitDialog();
            }
        }

        /// <summary>
        /// Save the previously selected game object.
        /// </summary>
        private void SavePreviousSelectable()
        {
            // Assumes an event system exists; EventSystem.current being null would throw here.
            GameObject selected = EventSystem.current.currentSelectedGameObject;

            if (selected != null)
            {
                // If the selected object has no Selectable, nothing is remembered and nothing is
                // restored later.
                this.previousSelectable = selected.GetComponent<Selectable>();
            }
            else
            {
                this.previousSelectable = null;
            }
        }

        /// <summary>
        /// Restores the previously selected game object.
        /// </summary>
        private void RestorePreviousSelectable()
        {
            if (this.previousSelectable != null)
            {
                // Cleared after use so a later close does not reselect a stale object.
                this.previousSelectable.Select();
                this.previousSelectable = null;
            }
        }

        /// <summary>
        /// Displays the exit dialog.
        /// </summary>
        public void DisplayExitDialog()
        {
            // Saved before the default selectable takes focus, so CloseDialog can give focus back.
            this.SavePreviousSelectable();

            this.exitDialog.SetActive(true);
            this.exitDialogOpen = true;

            if (this.defaultExitSelectable != null)
            {
                this.defaultExitSelectable.Select();
            }
        }

        /// <summary>
        /// Displays the launcher dialog.
        /// </summary>
        public void DisplayLauncherDialog()
        {
            this.SavePreviousSelectable();

            this.launcherDialog.SetActive(true);
            this.launcherDialogOpen = true;

            if (this.defaultLauncherSelectable != null)
            {
                this.defaultLauncherSelectable.Select();
            }
        }

        /// <summary>
        /// Runs the launcher application.
        /// </summary>
        public void RunLauncherApplication()
        {
            // Closes first so the dialog is gone and focus restored before control passes to the
            // launcher.
            this.CloseDialog();
            UrlScheme.OpenLauncher(LauncherUrlScheme, this.launcherMessage);
        }

        /// <summary>
        /// Exits the application.
        /// </summary>
        public void ExitApplication()
        {
            // The sound is started but Quit follows at once, so it may not be heard.
            this.PlayButtonClickSound();
            Application.Quit();
        }

        /// <summary>
        /// Closes the exit or launcher dialog.
        /// </summary>
        public void CloseDialog()
        {
            this.PlayButtonClickSound();

            // Both dialogs are checked, so one call closes whichever is open, or both.
            if (this.exitDialogOpen)
            {
                this.exitDialog.SetActive(false);
                this.exitDialogOpen = false;
            }

            if (this.launcherDialogOpen)
            {
                this.launcherDialog.SetActive(false);
                this.launcherDialogOpen = false;
            }

            this.RestorePreviousSelectable();
        }

        /// <summary>
        /// Plays the button click sound.
        /// </summary>
        private void PlayButtonClickSound()
        {
            // Either missing clip or missing source simply skips the sound.
            if (this.buttonClickSound != null && this.audioSource != null)
            {
                this.audioSource.PlayOneShot(this.buttonClickSound);
            }
        }

        /// <summary>
        /// Setups the audio source.
        /// </summary>
        private void SetupAudioSource()
        {
            // Reuses an existing source on this object, otherwise adds one.
            this.audioSource = this.GetComponent<AudioSource>();

            if (this.audioSource == null)
            {
                this.audioSource = this.gameObject.AddComponent<AudioSource>();
            }

            // 2D sound.
            this.audioSource.spatialBlend = 0.0f;

            // Single-shot clips only; a source added in the scene that loops or plays on awake is
            // reset here.
            this.audioSource.loop = false;
            this.audioSource.playOnAwake = false;

            // Silences anything a reused source started before setup.
            if (this.audioSource.isPlaying)
            {
                this.audioSource.Stop();
            }
        }
    }
}
