/*
 * Base class for timed creature behaviours driven by an ElvinixControl. The component starts
 * disabled. Initialize binds it to its creature, registers it as the active or a passive
 * behaviour, sets up physics, sound and particles, then enables it. From then on, Update counts
 * activeTime down and calls UpdateBehaviour each frame. Abort undoes the registration, sound,
 * particles and any background behaviour, then disables the component again. Update calls Abort
 * when time runs out, when a required other creature is gone or busy, or when earlyCancel is set.
 */
using UnityEngine;

public abstract class ElvinixBehaviour : MonoBehaviour
{
    /// <summary>
    /// A passive behaviour started alongside this one and aborted with it.
    /// </summary>
    public ElvinixBehaviour       backgroundBehaviour;
    public AudioClip[]          audioClips;
    public bool                 audioLooping;

    public bool                 playParticles;

    /// <summary>
    /// Set by Initialize and cleared by Abort; a null me means the behaviour is not running.
    /// </summary>
    protected ElvinixControl      me;
    protected ElvinixControl      other;

    /// <summary>
    /// The countdown uses the value handed to the three-argument Initialize, not this field.
    /// </summary>
    public float                activeTime = 6.0f;
    private float               activeTimer;

    private Transform           _meTransform;
    private Transform           _meChildTransform;
    private Rigidbody           _meRigidbody;

    /// <summary>
    /// These properties return the creature's transform, child transform and Rigidbody as cached in
    /// Initialize, in place of the component's own; they are null before Initialize.
    /// </summary>
    protected Transform         transform
    {
        get { return _meTransform; }
    }

    protected Transform         childTransform
    {
        get { return _meChildTransform; }
    }

    protected Rigidbody         rigidbody
    {
        get { return _meRigidbody; }
    }

    /// <summary>
    /// When true, Update aborts as soon as other is null or reports IsBusyWithoutBehaviour.
    /// </summary>
    protected virtual bool      RequireOtherElvinix
    {
        get { return true; }
    }

    /// <summary>
    /// Passive behaviours register through AddPassiveBehaviour and skip the physics setup and sound
    /// flag that active ones apply.
    /// </summary>
    protected virtual bool      PassiveBehaviour
    {
        get { return false;  }
    }

    protected virtual bool      UsePhysics
    {
        get { return true; }
    }

    private ElvinixSounds         elvinixSounds;

    [HideInInspector]
    public bool                    earlyCancel;    // this is true if early abortion triggered

    /// <summary>
    /// Starts disabled, so Update and its countdown run only after Initialize.
    /// </summary>
    protected       void        Awake()
    {
        enabled = false;
    }

    public abstract void            Initialize(ElvinixControl elvinix, ElvinixControl[] nemies);

    public virtual void             Initialize(ElvinixControl me, ElvinixControl other, float activeTime)
    {
        // Set before the behaviour is registered with the creature, so the countdown is ready as
        // soon as it starts running and an Abort on registering finds its creature.
        activeTimer         = activeTime;
        // earlyCancel is cleared here too, so a flag left from an earlier run does not end the new
        // one at once.
        earlyCancel         = false;

        this.me             = me;
        this.other          = other;
        _meTransform        = me.transform;
        _meChildTransform   = me.ChildTransform;
        _meRigidbody        = me.GetComponent<Rigidbody>();

        if (PassiveBehaviour)
        {
            me.AddPassiveBehaviour(this);
        }
        else
        {
            me.SetBehaviour(this);
        }

        // A busy creature turns the behaviour down and aborts it, which clears me; it then does
        // not start.
        if (this.me == null)
        {
            return;
        }

        // An active behaviour that uses physics turns the creature's physics on with gravity off.
        if (!PassiveBehaviour && UsePhysics)
        {
            me.PhysicsActive = true;
            me.UseGravity    = false;
        }

        enabled             = true;

        elvinixSounds = me.GetComponent<ElvinixSounds>();
        if (elvinixSounds != null)
        {
            // The sound component is told whether this behaviour brings its own clips. If it does,
            // one random clip goes to the sound controller with the audioLooping flag.
            bool newSound = audioClips != null && audioClips.Length > 0;
            if (!PassiveBehaviour)
            {
                elvinixSounds.SetBehaviourWithSound(newSound);
            }
            ElvinixSoundController ctrl = elvinixSounds.SoundController;
            if (ctrl != null)
            {
                if (newSound)
                {
                    AudioClip clip = audioClips.Random();
                    if (clip != null)
                    {
                        ctrl.ReplaceSound(clip, audioLooping, 1.0f);
                    }
                }
            }
        }

        if (playParticles)
        {
            me.ElvinixParticles(true);
        }

        // A background behaviour starts only if it is idle and passive, through the two-argument
        // Initialize with null for the array.
        if (backgroundBehaviour != null)
        {
            if (!backgroundBehaviour.enabled)
            {
                if (backgroundBehaviour.PassiveBehaviour)
                {
                    backgroundBehaviour.Initialize(me, null);
                }
                else
                {
                    Debug.LogWarning("Background behaviours must be passive.", backgroundBehaviour);
                }
            }
            else
            {
                Debug.LogWarning("Background behaviour is already active. Not allowed.", backgroundBehaviour);
            }
        }
    }

    /// <summary>
    /// Creature cleanup runs only while me is set, so a second call just disables the component
    /// again. A looping clip is stopped on the creature's sound controller before the sound flag is
    /// cleared.
    /// </summary>
    public virtual void             Abort()
    {
        if (me != null)
        {
            ElvinixSoundController ctrl = me.GetComponentInChildren<ElvinixSoundController>();
            if (audioLooping && ctrl != null)
            {
                ctrl.GetComponent<AudioSource>().Stop();
            }
            if (elvinixSounds != null)
            {
                if (!PassiveBehaviour)
                {
                    elvinixSounds.SetBehaviourWithSound(false);
                }
            }
            if (playParticles)
            {
                me.ElvinixParticles(false);
            }

            if (PassiveBehaviour)
            {
                me.RemovePassiveBehaviour(this);
            }
            else
            {
                me.ResetBehaviour();
            }
        }
        // The background behaviour is aborted even when me is already null.
        if (backgroundBehaviour != null)
        {
            if (backgroundBehaviour.enabled)
            {
                backgroundBehaviour.Abort();
            }
        }
        me      = null;
        other   = null;
        enabled = false;
    }

    private void                    Update()
    {
        // The checks run before the step, so once activeTimer reaches 0 the abort follows on the
        // next frame. activeTime 6 at a steady 0.02 s per frame gives about 300 steps. earlyCancel
        // is cleared after Abort for the component's next use.
        if (activeTimer <= 0 || (RequireOtherElvinix && (other == null || other.IsBusyWithoutBehaviour)) || earlyCancel)
        {
            Abort();
            earlyCancel = false;
            return;
        }

        float dt = Time.deltaTime;

        UpdateBehaviour(dt);

        activeTimer -= dt;

    }

    protected abstract void         UpdateBehaviour(float dt);

    public virtual bool AbortedByCollision { get { return true; } }

    public virtual bool IsOnGround
    {
        get { return false; }
    }

    public virtual bool OnCollidedWith(ElvinixControl elvinix, Vector3 relativeVelocity)
    {
        return true;
    }

    public virtual bool OnCollided(GameObject other, Vector3 relativeVelocity)
    {
        return true;
    }
}
