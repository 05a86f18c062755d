using System;
using UnityEngine;
using UnityEngine.UI;

namespace Welridor.Clothes
{
    /// <summary>
    /// Runs one cloth creation: the variations, graphics and patterns lobbies open in turn, each
    /// setting its choice here, and after the last one the cloth is created on the server with the
    /// colour and darkness picked on this screen. Or the cloth is made from a photo the image
    /// picker hands on.
    /// </summary>
    public class ClothCreatorScreen : Window
    {
        public static event Action<ClothCreationResult, ClothCreationParams> OnCreate;

        public VariationsLobby variationsLobby;
        public GraphicsLobby graphicsLobby;
        public PatternsLobby patternsLobby;
        public ColorWheelUI colorWheel;
        public Slider darknessSlider;
        public AddClothModePopUp addClothModePopUp;
        public ImagePicker imagePicker;

        ClothCreator m_Creator;
        int m_LobbyIndex;

        public string Id { get; private set; }

        Window[] Lobbies => new Window[] { variationsLobby, graphicsLobby, patternsLobby };

        void Awake()
        {
            // A photo shared into the app is made into the cloth this screen is creating.
            ImagePicker.onExternalEvent += CreateFromPhoto;
        }

        void OnDestroy()
        {
            ImagePicker.onExternalEvent -= CreateFromPhoto;
        }

        public void OpenForCreate(string id)
        {
            Id = id;
            m_Creator = new ClothCreator();
            m_Creator.SetClothId(id);
            // The cloth starts in its default fabric, which the bill does not charge for.
            m_Creator.SetMaterial(MaterialUtility.GetDefaultMaterial(id));
            OpenWindow();

            // The cloth is designed through the lobbies or made from a photo; None leaves.
            addClothModePopUp.OpenPopup(mode =>
            {
                if (mode == AddClothMode.Create)
                {
                    // Set before opening, since a lobby with nothing to offer moves on from its open hook.
                    m_LobbyIndex = 0;
                    Lobbies[m_LobbyIndex].OpenWindow();
                }
                else if (mode == AddClothMode.Upload)
                {
                    imagePicker.Open(CreateFromPhoto);
                }
                else
                {
                    CloseWindow();
                }
            });
        }

        public void OpenNextLobby()
        {
            Lobbies[m_LobbyIndex].CloseWindow();
            m_LobbyIndex++;

            if (m_LobbyIndex < Lobbies.Length)
            {
                Lobbies[m_LobbyIndex].OpenWindow();
                return;
            }

            Create();
        }

        public void SetSleves(string sleeves)
        {
            m_Creator.SetSleeves(sleeves);
        }

        public void SetNeck(string neck)
        {
            m_Creator.SetNeck(neck);
        }

        public void SetLength(string length)
        {
            m_Creator.SetLength(length);
        }

        public void SetGraphic(string graphic)
        {
            m_Creator.SetGraphic(graphic);
        }

        public void SetPattern(string pattern)
        {
            m_Creator.SetPattern(pattern);
        }

        void Create()
        {
            // The colour goes as RGB hex without '#'; darkness is sent on its own, not mixed in.
            m_Creator.SetColor(ColorUtility.ToHtmlStringRGB(colorWheel.Col));
            m_Creator.Parameters.darkness = darknessSlider.value;

            m_Creator.Create(Created);
        }

        // A denied or cancelled photo creates nothing.
        void CreateFromPhoto(Texture2D photo)
        {
            if (photo == null)
            {
                CloseWindow();
                return;
            }

            // A photo carries no graphic or pattern: the values of the lobbies' blank tiles.
            m_Creator.SetGraphic(string.Empty);
            m_Creator.SetPattern("black");
            m_Creator.Create(photo.EncodeToJPG(), result => Created(result, m_Creator.Parameters));
        }

        void Created(ClothCreationResult result, ClothCreationParams @params)
        {
            CloseWindow();
            if (result == null)
            {
                AlertBox.Instance.Show("Could not create the cloth");
            }
            OnCreate?.Invoke(result, @params);
        }
    }
}
