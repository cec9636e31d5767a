/*
 * Shows the player's coin total in a Text and animates it when coins are granted. PlayCoins
 * rewinds the shown value to the pre-reward amount and launches coin particles. After a 0.7 second
 * delay, StartUpdating lets Update count the display toward PlayerData.coins while the coin icon
 * shakes and a plus-amount label appears. A private state gates this: NotStarted while idle,
 * ParticlesStarted during the delay, CounterStarted while counting. ReScaleCoinBar widens the
 * background and shifts the purchase button as the live total gains digits.
 */
using UnityEngine;
using UnityEngine.UI;
public class CoinCounterAnimation : MonoBehaviour
{
    private Text _text;
    public Text plusCoinsText;
    private int _frame;
    public float baseWidth=50f;
    public float coinAmountMultiplier=2.5f;
    public float coinLargeAmountLimiter=5f;
    private bool _isRunning=true;
    public Transform _flyingCoins;
    private ParticleSystem _particles;
    private ParticleAttraction _particleAttraction;
    public Transform coinImage;
    public RectTransform bg;
    public Transform IAPButton;
    private int _amount;
    private CounterState _state;
    /// <summary>
    /// -1 marks the shown value as not yet read from PlayerData; PlayCoins fills it on first use.
    /// </summary>
    private int _counterValue = -1;
    private int _playerDataValue = -1;
    private bool _updating;
    private bool _overrideAmount;
    private int _amountFromPlayCall;
    private bool _hasStarted;
    private void Awake()
    {
        if(_flyingCoins != null)
        {
            _particles = _flyingCoins.GetComponent<ParticleSystem>();
            _particleAttraction = _flyingCoins.GetComponent<ParticleAttraction>();

        }
    }
    void Start()
    {
        _text = GetComponent<Text>();
        if (GameManager.Instance.PlayerData == null || _text == null)
        {
            return;
        }
        ReScaleCoinBar();
        // Seeds the shown value only when idle, so a PlayCoins call made before Start keeps its
        // rewound starting value.
        if (_state == CounterState.NotStarted)
            _counterValue = GameManager.Instance.PlayerData.coins;
        _playerDataValue = GameManager.Instance.PlayerData.coins;

        UpdateText();
    }
    void OnEnable()
    {
        MenuScreenBase.EnteredMenu += EnteredMenu;
    }
    void OnDisable()
    {
        MenuScreenBase.EnteredMenu -= EnteredMenu;
    }
    void EnteredMenu()
    {
        // Writes the live total on entering a menu only when idle, so a running count is not cut
        // short.
        if (_state == CounterState.NotStarted)
            if (_text != null)
                _text.text = GameManager.Instance.PlayerData.coins.ToString();
    }
    void UpdateText()
    {
        if(_text != null)
           _text.text = _counterValue.ToString();
    }
  
    public void PlayCoins(int amount = 0, bool showCoins = true)
    {
        if (GameManager.Instance.PlayerData == null)
        {
            return;
        }
        if (_counterValue == -1)
            _counterValue = GameManager.Instance.PlayerData.coins;
        // A nonzero amount rewinds the display to coins minus amount, which expects PlayerData to
        // already hold the reward. Zero makes amount the gap between live and shown values: live
        // 150 and shown 100 gives 50.
        if (amount != 0)
        {
            _counterValue = GameManager.Instance.PlayerData.coins - amount;
        }
        else
        {
            amount = GameManager.Instance.PlayerData.coins - _counterValue;
        }
        ReScaleCoinBar();
        UpdateText();
        // Non-positive amounts, or showCoins false, skip particles and the delay, and counting
        // begins on the next frame.
        if (amount > 0 && showCoins)
        {
            plusCoinsText.GetComponent<ShowCoinUpdate>().Reset();
            _amount = amount;
            _amountFromPlayCall = _amount;
            // The counter stays frozen for 0.7 seconds in ParticlesStarted while the particles
            // fly.
            Invoke("StartUpdating", 0.7f);
            _state = CounterState.ParticlesStarted;
            StartCoins(amount);
          
        }
        else
        {
            _state = CounterState.CounterStarted;
        }


    }
   
    void Update()
    {
        if (GameManager.Instance.PlayerData == null  ||  _text == null)
        {
            return;
        }
      
         _playerDataValue = GameManager.Instance.PlayerData.coins;
        
         if (_state == CounterState.CounterStarted)
         {
             // Each frame moves a twenty-sixth of the gap, at least 1, and reaching the live value
             // returns to NotStarted. A gap of 520 moves 20 per frame; a gap of 10 moves 1.
             int difference = Mathf.Abs(_counterValue - _playerDataValue);
             int increment = Mathf.Max(difference / 26, 1);
             if (_playerDataValue > _counterValue)
                 _counterValue += increment;
             else if (_playerDataValue < _counterValue)
                 _counterValue -= increment;
             else// abs(_counterValue - _playerDataValue) == 0
                 _state = CounterState.NotStarted;

             UpdateText();
         }
    }
    void ReScaleCoinBar()
    {
        if (IAPButton == null || bg == null)
            return;
        // Tiers follow the live total's digit count: with baseWidth 50 and 5,000 coins the bar is
        // 60 wide and the button sits at x = -63.
        float targetX = -baseWidth-3;
        Vector3 targetPositionIAP = Vector3.zero;

        Vector2 sizeDelta = new Vector2(60 , 15);
        int coins = GameManager.Instance.PlayerData.coins;
        if (coins < 1000)
        {
            sizeDelta.x = baseWidth;
            targetPositionIAP.x = targetX;
        }
        else if (coins < 10000)
        {
            sizeDelta.x = baseWidth + 10f;
            targetPositionIAP.x = targetX - 10f;
        }
        else if (coins < 100000)
        {
            sizeDelta.x = baseWidth + 20f;
            targetPositionIAP.x = targetX - 20f;
        }
        else if (coins < 1000000)
        {
            sizeDelta.x = baseWidth + 30f;
            targetPositionIAP.x = targetX - 30f;
        }
        else
        {
            sizeDelta.x = baseWidth + 40f;
            targetPositionIAP.x = targetX - 40f;
        }
        bg.sizeDelta = sizeDelta;
        IAPButton.localPosition = targetPositionIAP;
    }
    void StopShaking()
    {
        coinImage.GetComponent<CoinAnimation>().SetShaking(false);
    }
    void StartUpdating()
    {
        _state = CounterState.CounterStarted;
        if (_amount != 0)
        {
            //shake coins - visual
            if (coinImage != null)
            {
                coinImage.GetComponent<CoinAnimation>().StartShaking();
            }
            if (plusCoinsText)
            {
                // The label is shown here only when no PlayCoins amount is pending; otherwise the
                // Show call below uses _amountFromPlayCall.
                if (_amountFromPlayCall == 0)
                    plusCoinsText.GetComponent<ShowCoinUpdate>().Show(_amount);
            }
            _amount = 0;
        }
        if (_amountFromPlayCall != 0)
            plusCoinsText.GetComponent<ShowCoinUpdate>().Show(_amountFromPlayCall);
        _amountFromPlayCall = 0;
    }
    void StartCoins(int amount)
    {
        if (_flyingCoins != null)
        {
            if (GameManager.Instance.activeScene == Utils.Scenes.Menu)
                AudioManager.Instance.FXPlayOneShot("Moneybang_ver2_bip", true);

            // With the defaults, 100 coins give 250 particles, reduced to 100 + sqrt(150) × 5 ≈
            // 161; 1 coin gives 2, raised to 5 by the clamp.
            int particlesCount = (int)(amount * coinAmountMultiplier);
            if (particlesCount > 100)
                particlesCount = (int)(100 + Mathf.Sqrt(particlesCount - 100) * coinLargeAmountLimiter);
            particlesCount = Mathf.Clamp(particlesCount, 5, 400);
            ParticleSystem.EmissionModule emissionModule = _particles.emission;
            // The module and curve are structs, so the edited curve must be assigned back to
            // change the emission rate.
            ParticleSystem.MinMaxCurve curve = emissionModule.rate;
            curve.constantMax = particlesCount;
            emissionModule.rate = curve;
            _particles.Play();
        }
    }


    private enum CounterState
    {
        NotStarted,
        ParticlesStarted,
        CounterStarted
    }
}
