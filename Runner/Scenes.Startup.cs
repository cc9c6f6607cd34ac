// The scene table, the startup path after the splash: the intro video, LoadingScene and the
// LoginCheck scene, whose checks talk to the game server that --server names.
using Api;
using UnityEngine;

namespace Runner
{
    public static partial class Scenes
    {
        /// <summary>
        /// Registers the three startup scenes in the order they run; the LoginCheck entry closes
        /// over server, so that scene reads it when it is built rather than at registration.
        /// </summary>
        static void StartupScenes(string server)
        {
            Add("VideoTestAndroid", () =>
            {
                VideoTestAndroid video = On<VideoTestAndroid>(Obj("VideoTestAndroid"));
                video.nameVideoESP = "IntroES.mp4";
                video.nameVideoPOR = "IntroPOR.mp4";
            });
            Add("LoadingScene", () =>
            {
                GameObject canvas = Obj("Canvas");
                // The two labels are children of the canvas, so they are siblings of the Loading
                // object rather than under it.
                Loading_ctrl loading = On<Loading_ctrl>(Obj("Loading", canvas));
                loading.textLoadingShadow = Label("TextLoadingShadow", canvas);
                loading.textLoading = Label("TextLoading", canvas);
                loading.textPortuguese = "Carregando...";
                loading.textSpanish = "Cargando...";
            });
            Add("LoginCheck", () => LoginCheckScene(server));
        }

        /// <summary>
        /// Builds a chain of references: the connector feeds the push API, the push API feeds the
        /// notificator, and the notificator feeds both LoadSponsors and LoginCheck. Fill gives
        /// placeholders afterwards to any fields not set here.
        /// </summary>
        static void LoginCheckScene(string server)
        {
            APIConnector api = On<APIConnector>(Obj("APIConnector"));
            api.gameObject.tag = "APIConnector";
            api.baseUrl = server;
            PushNotificationAPI pushApi = On<PushNotificationAPI>(Obj("PushNotificationAPI"));
            pushApi.api = api;
            PushNotificator notificator = On<PushNotificator>(Obj("PushNotificator"));
            notificator.pushNotificationAPI = pushApi;
            LoadSponsors sponsors = On<LoadSponsors>(Obj("LoadSponsors"));
            sponsors.url = server;
            sponsors.pushNotificator = notificator;
            LoginCheck check = On<LoginCheck>(Obj("LoginCheck"));
            check.url = server;
            check.pushNotificator = notificator;
            // LoginCheck's field is the only reference to this component here.
            check.loadCollaborativeGames = On<ChargeCollaborativesGames>(Obj("ChargeCollaborativesGames"));
            check.loadSponsors = sponsors;
        }
    }
}
