/*
 * Shows fixed legal text in a web view and keeps link clicks out of it. The constructor builds the
 * view from XAML, then calls resetClicked, which wraps an embedded HTML string in an
 * HtmlWebViewSource and assigns it to webViewText. Handle_Navigating has the signature of the web
 * view's Navigating event. When attached to that event, it lets file: and about:blank loads
 * continue inside the view. It opens every other URL, such as the http, https and mailto links in
 * the markup, through Device.OpenUri and cancels the in-view navigation, so the legal page stays
 * shown.
 */
using System;

using Xamarin.Forms;

namespace sollaza
{
    public partial class Legals : ContentPage
    {
        private void Handle_Navigating(object sender, WebNavigatingEventArgs e)
        {
            //Prevent redirection to external browser
            if (e?.Url != null && !e.Url.StartsWith("file:", StringComparison.Ordinal) && !e.Url.StartsWith("about:blank", StringComparison.Ordinal))
            {
                //Bring the external browser
                try
                {
                    // new Uri throws on a string it cannot parse, and the bare catch swallows that
                    // and any error from OpenUri. In that case the link simply does nothing, and
                    // the user sees no message.
                    Device.OpenUri(new Uri(e.Url));
                }
                catch
                {
                    //No news is good news 
                }

                //Don't continue loading this page
                e.Cancel = true;
                // This return is the last statement in the handler, so it changes nothing now. It
                // does keep any code added after the if block from running for URLs that were sent
                // outward and cancelled.
                return;
            }
        }

        /// <summary>
        /// Builds the page and fills the web view at once, so the text is there the first time the
        /// page appears, with no user action needed.
        /// </summary>
        public Legals()
        {
            // Must stay before resetClicked. InitializeComponent loads the XAML and sets the
            // webViewText field, which would still be null before this call and would make the
            // assignment in resetClicked throw.
            InitializeComponent();

            // récup legals
            resetClicked(null, null);

        }

        /// <summary>
        /// Matches the EventHandler signature but never reads sender or e, which is why the
        /// constructor can pass null for both. Each call builds a new HtmlWebViewSource from the
        /// same constant markup and assigns it, so calling it again brings the view back to the
        /// original text after the user has scrolled or moved elsewhere. No BaseUrl is set, so the
        /// markup relies on absolute links only.
        /// </summary>
        void resetClicked(object sender, EventArgs e)
        {
            // Webview
            HtmlWebViewSource webSource3 = new HtmlWebViewSource();

            // A verbatim string, so line breaks and indentation go into the HTML unchanged; the
            // renderer collapses that whitespace. Double quotes would have to be doubled inside
            // it, which is why attribute values use single quotes. Accented letters and
            // typographic marks are written as HTML entities such as &eacute; and &rsquo;, so the
            // literal holds only ASCII characters. Every anchor is an absolute http, https or
            // mailto link, so each one follows the external path in Handle_Navigating rather than
            // loading inside the view.
            webSource3.Html = @"
                <p><strong>Mentions l&eacute;gales / Conditions g&eacute;n&eacute;rales d'utilisation</strong></p>
                <p>&nbsp;</p>
                <p><strong>Les mentions l&eacute;gales</strong></p>
                <p>L'utilisation de ce site exprime votre consentement sur les conditions d'utilisation. Si vous n'acceptez pas ces conditions, veuillez vous abstenir d'utiliser ce site. Le contenu de ce site (notamment donn&eacute;es, informations, illustrations, etc. ...) est prot&eacute;g&eacute; par droit d'auteur et autres droits de propri&eacute;t&eacute; intellectuelle.</p>
                <ol>
                <li><strong> PROPRIETE DU SITE</strong></li>
                </ol>
                <p>Le pr&eacute;sent site&nbsp;<a href='http://www.federation-sport.example/'>www.federation-sport.example</a>&nbsp;, ci-apr&egrave;s d&eacute;nomm&eacute; le Site, et l&rsquo;ensemble des sous-domaines (dont l&rsquo;Espace licenci&eacute;) est la propri&eacute;t&eacute; exclusive de l&rsquo;association loi 1901, reconnue d&rsquo;utilit&eacute; publique, Ligue Exemple (sollaza), dont le si&egrave;ge social est situ&eacute; : 12, rue de l'Exemple - 99999 Villexemple Cedex / N&deg; SIRET : 000 000 000 00000 / T&eacute;l : 01.00.00.00.00 / Fax : 01.00.00.00.01</p>
                <p><strong>Directeur de la Publication</strong>&nbsp;: Monsieur Jean EXEMPLE, en sa qualit&eacute; de Directeur Ex&eacute;cutif de la Ligue Exemple.</p>
                <ol>
                <li><strong>PROPRIETE INTELLECTUELLE</strong></li>
                </ol>
                <p><strong>Interdiction de reproduire, exploiter et extraire les donn&eacute;es et contenu du Site (en ce compris l&rsquo;Espace licenci&eacute;)</strong>&nbsp;</p>
                <p>Tout utilisateur du Site ne doit en aucune mani&egrave;re, reproduire, copier, vendre, revendre ou exploiter dans un but commercial ou &agrave; d'autres fins quelles qu'elles soient tout ou partie du Site, toute utilisation du Site, ou tout droit d'acc&egrave;s au Site.&nbsp;</p>
                <p>Il est interdit de proposer des produits et des services payants ou gratuits en utilisant tout ou partie des donn&eacute;es ou du contenu du Site. La violation de ces dispositions imp&eacute;ratives soumet le contrevenant, et toutes personnes responsables, aux peines p&eacute;nales et sanctions civiles pr&eacute;vues par la loi.<strong>&nbsp;</strong></p>
                <p><strong>Protection du contenu du site (en ce compris l&rsquo;Espace licenci&eacute;)</strong>&nbsp;</p>
                <p>Le contenu du Site&nbsp;:&nbsp;<a href='http://www.federation-sport.example/'>www.federation-sport.example</a>&nbsp;est prot&eacute;g&eacute; par la l&eacute;gislation en vigueur sur les droits d'auteurs et les conventions internationales applicables.&nbsp;</p>
                <p>Toute reproduction ou repr&eacute;sentation totale ou partielle de ce site par quelque proc&eacute;d&eacute; que ce soit, sans autorisation expresse, est interdite et constituerait une contrefa&ccedil;on.&nbsp;&nbsp;&nbsp;</p>
                <p>Toute reproduction totale ou partielle des logos, images, scripts, code HTML, balises meta effectu&eacute;e &agrave; partir des &eacute;l&eacute;ments du site sans notre autorisation expresse est prohib&eacute;e au sens de du Code de la propri&eacute;t&eacute; intellectuelle.&nbsp;</p>
                <p>Toute copie, reproduction, diffusion, int&eacute;grale ou partielle, du contenu du site par quelque proc&eacute;d&eacute; que ce soit est illicite &agrave; l'exception d'une unique copie sur un seul ordinateur et r&eacute;serv&eacute;e &agrave; l'usage exclusivement priv&eacute; du copiste.&nbsp;</p>
                <p>Seules sont permises la consultation du Site et l'impression de pages ou de sections pour l'usage personnel de l&rsquo;utilisateur.&nbsp;</p>
                <p>Les &eacute;l&eacute;ments pr&eacute;sent&eacute;s dans ce site sont susceptibles de modification sans pr&eacute;avis et sont mis &agrave; disposition sans aucune garantie, expresse ou implicite, d'aucune sorte et ne peuvent donner lieu &agrave; un quelconque droit &agrave; d&eacute;dommagement.</p>
                <p><strong><u>III. DONNEES PERSONNELLES</u></strong></p>
                <p>Dans le cadre de votre adh&eacute;sion &agrave; la sollaza (licence), de manifestations auxquelles vous avez particip&eacute; ou de vos abonnements aux newsletters, certaines de vos donn&eacute;es personnelles figurent actuellement dans notre base de contacts.</p>
                <ol>
                <li><strong><u>Donn&eacute;es d&rsquo;identification (</u><em>dont donn&eacute;es de contacts tels que nom, adresse, adresse e-mail, num&eacute;ro de t&eacute;l&eacute;phone, coordonn&eacute;es bancaires si le licenci&eacute; a souhait&eacute; r&eacute;gler sa licence annuelle par pr&eacute;l&egrave;vement automatique).</em></strong></li>
                </ol>
                <p><strong>Pour les traitements suivants :</strong></p>
                <ul>
                <li><strong>Commande / Gestion / suivi de des licences d&eacute;livr&eacute;es</strong></li>
                <li><strong>Statistiques pratiquants (licenci&eacute;s ou non) - anonymisation</strong></li>
                <li><strong>Relances licenci&eacute;s</strong></li>
                <li><strong>Enqu&ecirc;tes, sondages, &eacute;tudes licenci&eacute;s</strong></li>
                <li><strong>Informations g&eacute;n&eacute;rales et l&eacute;gales aux licenci&eacute;s actifs et inactifs en application des statuts et des obligations l&eacute;gales de la sollaza</strong></li>
                </ul>
                <p>Dur&eacute;e de conservation selon le traitement :&nbsp;30 ans &agrave; compter de la derni&egrave;re prise de licence</p>
                <p>Destinataire des donn&eacute;es : Services f&eacute;d&eacute;raux / organes d&eacute;concentr&eacute;s (ligues et Comit&eacute;s d&eacute;partementaux et club dans lequel la licence a &eacute;t&eacute; prise) / prestataires aux fins de dispense de nos services (organisme collecteur de la licence, prestataires techniques pour la diffusion&hellip;). Le cas &eacute;ch&eacute;ant&nbsp;: requ&ecirc;tes provenant de l&rsquo;administration en vertu de la loi. Sauf exception (laur&eacute;at d&rsquo;un jeu-concours) pour laquelle un consentement sera requis aux fins de participation, les donn&eacute;es personnelles des licenci&eacute;s&nbsp;<strong><u>ne sont jamais transmises aux partenaires f&eacute;d&eacute;raux*</u></strong></p>
                <ul>
                <li><strong>Envoi Communications sollaza (newsletters / offres partenaires r&eacute;serv&eacute;es aux licenci&eacute;s)</strong></li>
                </ul>
                <p>Dur&eacute;e de conservation selon le traitement : 3 ans &agrave; compter de fin mai 2018 sauf retrait du consentement exprim&eacute; aupr&egrave;s de la sollaza<br /> Pour toute licence cr&eacute;&eacute;e &agrave; compter du 25 mai 2018&nbsp;: 3 ans &agrave; compter du consentement sauf retrait du consentement exprim&eacute; aupr&egrave;s de la sollaza</p>
                <p>Destinataire des donn&eacute;es :&nbsp;Services f&eacute;d&eacute;raux / organes d&eacute;concentr&eacute;s (ligues et Comit&eacute;s d&eacute;partementaux et club dans lequel la licence a &eacute;t&eacute; prise) / prestataires aux fins de dispense de nos services (organisme collecteur de la licence, prestataires techniques pour la diffusion&hellip;). Le cas &eacute;ch&eacute;ant&nbsp;: requ&ecirc;tes provenant de l&rsquo;administration en vertu de la loi. Sauf exception (laur&eacute;at d&rsquo;un jeu-concours) pour laquelle un consentement sera requis aux fins de participation, les donn&eacute;es personnelles des licenci&eacute;s&nbsp;<strong><u>ne sont jamais transmises aux partenaires f&eacute;d&eacute;raux*</u></strong></p>
                <p><em>*La sollaza utilise vos donn&eacute;es d&rsquo;identification lorsque vous participez &agrave; un jeu-concours pour identifier les participants, v&eacute;rifier les conditions de participation, contacter les gagnants et remettre les prix. La sollaza r&eacute;colte en outre les informations communiqu&eacute;es dans le cadre du concours. Les donn&eacute;es peuvent &ecirc;tre transmises &agrave; des tiers aux fins des services pr&eacute;cit&eacute;s, et notamment aux partenaires de la sollaza qui remet les prix au Laur&eacute;at. Le traitement de ces donn&eacute;es personnelles est soumis &agrave; votre accord lorsque vous d&eacute;cidez de participer &agrave; un concours. Vous avez le droit de retirer votre consentement au traitement de vos donn&eacute;es &agrave; tout moment.</em></p>
                <ul>
                <li><strong>Titulaires d&rsquo;un sollaza Access (services digitaux de la sollaza)</strong></li>
                </ul>
                <p>Dur&eacute;e de conservation selon le traitement :&nbsp;5 ans &agrave; compter de la d&eacute;livrance du sollaza Access</p>
                <p>Destinataire des donn&eacute;es :&nbsp;Services f&eacute;d&eacute;raux / organes d&eacute;concentr&eacute;s (ligues et Comit&eacute;s d&eacute;partementaux et club dans lequel l&rsquo;e-mail a &eacute;t&eacute; saisi / prestataires aux fins de dispense de nos services (prestataire diffusion)</p>
                <ol>
                <li><strong><u>Donn&eacute;es sportives&nbsp;(R&eacute;sultats en comp&eacute;titions, enregistrements des PASS cartes vertes, PASS GO FOR GOLF, niveau sportif golf loisir, enregistrement des certificats m&eacute;dicaux et des attestations de r&eacute;ponses n&eacute;gatives au questionnaire de sant&eacute;)</u></strong></li>
                </ol>
                <ul>
                <li><strong>Gestion des index, moyenne stroke play, classements aux diff&eacute;rents m&eacute;rites, suivi de performances des joueurs de haut niveau</strong></li>
                </ul>
                <p>Dur&eacute;e de conservation selon le traitement :&nbsp;30 ans &agrave; compter de la derni&egrave;re prise de licence sauf volont&eacute; d&rsquo;&ecirc;tre radi&eacute;. En ce cas l&rsquo;ensemble des donn&eacute;es sportives seront d&eacute;finitivement perdues par le licenci&eacute; (dernier index, titulaire d&rsquo;un Pass carte verte) et feront l&rsquo;objet d&rsquo;un archivage d&eacute;finitif</p>
                <p>Destinataire des donn&eacute;es :&nbsp;Services f&eacute;d&eacute;raux / organes d&eacute;concentr&eacute;s (ligues et Comit&eacute;s d&eacute;partemental et club dans lequel la licence a &eacute;t&eacute; prise) / prestataires aux fins de dispense de nos services (prestataires techniques de gestion des donn&eacute;es sportives)&nbsp;<br /> Si le licenci&eacute; est class&eacute; dans un des m&eacute;rites nationaux, ses donn&eacute;es sportives (r&eacute;sultats de comp&eacute;tition) sont visibles sur le Site internet de la sollaza<br /> Si un club ou un organisateur de comp&eacute;titions souhaite publier les r&eacute;sultats sur le Site Internet de la sollaza, les r&eacute;sultats du licenci&eacute; sont visibles de tout visiteur</p>
                <ol>
                <li><strong><u> EXERCICE DU DROIT D&rsquo;ACCES, MODIFICATIONS OU SUPPRESSION &ndash; FORMALISATION DES REQUETES AUPRES DE LA SOLLAZA</u></strong></li>
                </ol>
                <p>Conform&eacute;ment &agrave; la&nbsp;<a href='https://emea01.safelinks.protection.outlook.com/?url=https%3A%2F%2Fwww.cnil.fr%2Ffr%2Floi-78-17-du-6-janvier-1978-modifiee&amp;data=02%7C01%7Ccontact%40federation-sport.example%7C404aa71e849c47a880f108d5a5484c4b%7Ccc799474ed6948d0ab043682881d6571%7C0%7C0%7C636596652305089372&amp;sdata=iX83kpjO2m7NbJAyy4LbFlTBM38N2vYif59Ldq9nHcc%3D&amp;reserved=0'>loi &laquo; informatique et libert&eacute;s &raquo;</a>&nbsp;et au r&egrave;glement g&eacute;n&eacute;ral de protection des donn&eacute;es (RGPD)&nbsp;:</p>
                <ul>
                <li>Toute personne ayant communiqu&eacute; des donn&eacute;es personnelles &agrave; la sollaza peut exercer son droit d'acc&egrave;s aux donn&eacute;es le concernant, les faire rectifier, les supprimer, les limiter, selon les situations s&rsquo;y opposer en contactant&nbsp;le D&eacute;l&eacute;gu&eacute; &agrave; la Protection des Donn&eacute;es -&nbsp;<a href='mailto:dpo@federation-sport.example'>dpo@federation-sport.example</a>&nbsp;ou sollaza &ndash; 12, rue de l'Exemple &ndash; 99999 Villexemple.</li>
                <li>Vous avez &eacute;galement droit de recevoir les donn&eacute;es personnelles vous concernant dans un format structur&eacute;, couramment utilis&eacute; et lisible sur ordinateur et le droit de transmettre ces donn&eacute;es &agrave; un autre responsable du traitement.</li>
                <li>Pour ce faire, la sollaza a d&eacute;sign&eacute; un d&eacute;l&eacute;gu&eacute; &agrave; la Protection des donn&eacute;es de la sollaza&nbsp;&agrave; qui les requ&ecirc;tes doivent &ecirc;tre formul&eacute;es en utilisant l&rsquo;adresse email suivante :&nbsp;<a href='mailto:dpo@federation-sport.example'>dpo@federation-sport.example</a>&nbsp;ou par voie postale &agrave; sollaza &ndash; 12, rue de l'Exemple - 99999 Villexemple</li>
                <li>Votre demande sera trait&eacute;e sous 30 jours.</li>
                </ul>
                <p>Les licenci&eacute;s ont la possibilit&eacute; de consulter les donn&eacute;es d&rsquo;identifications les concernant sur leur Espace licenci&eacute; et, selon le type de donn&eacute;es, les modifier.</p>
                <p>Par ailleurs, les licenci&eacute;s ont &agrave; tout moment la possibilit&eacute; d&rsquo;exercer leur droit d&rsquo;opposition et de restriction en se pla&ccedil;ant sur&nbsp;:<u>&nbsp;</u></p>
                <ul>
                <li><u>Liste rouge&nbsp;:</u>&nbsp;Si vous ne souhaitez pas recevoir d'informations de la sollaza (newsletters ou informations sur les offres des partenaires f&eacute;d&eacute;raux r&eacute;serv&eacute;s aux licenci&eacute;s)&nbsp;;</li>
                <li><u>Liste orange&nbsp;:</u>&nbsp;&nbsp;qui concerne l'affichage sur le Site Internet de la sollaza de vos coordonn&eacute;es (NOM / PRENOM) dans les pages de d&eacute;parts ou de r&eacute;sultats de comp&eacute;titions organis&eacute;es par la sollaza ou transmises par les clubs. Si vous ne souhaitez pas que votre nom soit publi&eacute; sur ces pages, vous pouvez vous placer sur liste orange.</li>
                </ul>
                <p>Le licenci&eacute; peut se placer sur liste rouge / liste orange directement sur son Espace licenci&eacute; ou en formulant la demande aupr&egrave;s du d&eacute;l&eacute;gu&eacute; &agrave; la protection des donn&eacute;es&nbsp;:&nbsp;<a href='mailto:dpo@federation-sport.example'>dpo@federation-sport.example</a></p>
                <p>Les licenci&eacute;s ayant d&eacute;j&agrave; fait valoir leurs droits au placement sur liste rouge ou sur liste orange n&rsquo;ont pas &agrave; renouveler leur demande.</p>
                <p><strong><em>Limites&nbsp;:</em></strong></p>
                <ul>
                <li>Certaines informations doivent obligatoirement &ecirc;tre transmises par la sollaza (y compris si le licenci&eacute; est plac&eacute; sur liste rouge) conform&eacute;ment &agrave; ses obligations statutaires ou l&eacute;gales pour, notamment, &nbsp;sans que cette liste ne soit limitative&nbsp;: confirmation de la prise ou du renouvellement de licence, enregistrement des certificats m&eacute;dicaux ou des attestations relatives aux questionnaires de sant&eacute;, obligation d&rsquo;informations en mati&egrave;re d&rsquo;assurance, informations li&eacute;es aux pr&eacute;l&egrave;vements automatiques, modifications l&eacute;gislatives (certificat m&eacute;dical), etc.</li>
                <li>Les licenci&eacute;s figurant sur les diff&eacute;rents m&eacute;rites sportifs ne peuvent se placer sur liste orange;</li>
                </ul>
                <p>&nbsp;</p>
                <p>&nbsp;</p>
                <p>&nbsp;</p>
                <p>&nbsp;</p>
            ";

            // Setting Source makes the web view render the new markup and replaces whatever it
            // showed before.
            webViewText.Source = webSource3;
        }
    }
}
