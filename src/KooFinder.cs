using System;
namespace KooFind {
	// GK-Klasse

	//  geozentrisch
	public class geoZent
	{
		// private jederZeit veränderbare Werte
		private double geoZent_a;
		private double geoZent_b;
		private double geoZent_e2;

		/// <summary>
		/// Reads the semi-axes and e2 of the chosen ellipsoid once from the par.Ellipsoid arrays.
		/// Valid indexes are 0 to 3; any other value throws IndexOutOfRangeException here, not
		/// inside the later try blocks.
		/// </summary>
		public geoZent(int ellipsoid)
		{
			// konstante Werte bei Aufruf auslesen
			geoZent_a = par.Ellipsoid.a[ellipsoid];
			geoZent_b = par.Ellipsoid.b[ellipsoid];
			geoZent_e2 = par.Ellipsoid.e2[ellipsoid];
		}
		/// <summary>
		/// Converts latitude (N_B_H_X, radians), longitude (E_L_R_Y, radians) and ellipsoidal
		/// height (h_Z) into geocentric X, Y, Z. XYZ is preset to NaN. On rejected input it is
		/// reset to NaN and the method returns false instead of throwing.
		/// </summary>
		public bool vonLatLon(koo3d LatLon, out koo3d XYZ)
		{
			// durch 'out' werden LatLon, der von Parameter übergeben wurde, in 'XYZ' intialisiert (alten Wert überschreiben)
			XYZ = new koo3d("", double.NaN, double.NaN, double.NaN);
			try {
				// test für Grenzfälle
				if ((LatLon.N_B_H_X < (-par.PI_Halbe) & LatLon.N_B_H_X > (-1.5723671231216914))) {
					LatLon.N_B_H_X = -par.PI_Halbe;
				} else if ((LatLon.N_B_H_X > par.PI_Halbe & LatLon.N_B_H_X < 1.5723671231216914)) {
					LatLon.N_B_H_X = par.PI_Halbe;
				} else if ((LatLon.N_B_H_X < -par.PI_Halbe | LatLon.N_B_H_X > par.PI_Halbe)) {
					throw new Exception();
				}
				// Longitude is accepted from -PI to 2·PI; values above PI are folded into the ±PI
				// range. Example: 3.5 becomes 3.5 − 6.2832 = −2.7832.
				if ((LatLon.E_L_R_Y < -par.PI | LatLon.E_L_R_Y > par.Zwei_PI)) {
					throw new Exception();
				} else if (LatLon.E_L_R_Y > par.PI) {
					// Länge auf +-180° runterrechnen
					LatLon.E_L_R_Y = LatLon.E_L_R_Y - par.Zwei_PI;
				}

				double nen;
				double s = Math.Sin(LatLon.N_B_H_X);
				double cl;
				double c = Math.Cos(LatLon.N_B_H_X);

				cl = s * s;

				// nen is the prime-vertical radius a / sqrt(1 − e2·sin²φ). At the equator s = 0,
				// so nen = a, X = (a + h)·cos λ and the Z result is 0.
				nen = geoZent_a / Math.Sqrt(1 - (geoZent_e2 * cl));

				XYZ.N_B_H_X = ((nen + LatLon.h_Z) * c * Math.Cos(LatLon.E_L_R_Y));
				XYZ.E_L_R_Y = ((nen + LatLon.h_Z) * c * Math.Sin(LatLon.E_L_R_Y));
				// Z uses nen·(1 − e2) instead of nen because the ellipsoid is flattened. At a pole
				// this gives Z = ±(a(1 − e2)/sqrt(1 − e2) + h).
				XYZ.h_Z = (((nen * (1 - geoZent_e2)) + LatLon.h_Z) * s);
				return true;
			} catch {
				XYZ = new koo3d("", double.NaN, double.NaN, double.NaN);
				return false;
			}
		}
		/// <summary>
		/// Inverse of vonLatLon. Longitude comes directly from atan2. Latitude and height are
		/// refined iteratively from cosine/sine estimates of latitude (dhhrR, ch). The loop stops
		/// when the squared change term falls to 1E-24 or after 30 passes. After the loop, latitude
		/// is atan(ndhhrR / |nch|), so the stored cosine's sign is ignored.
		/// </summary>
		public bool nachLatLon(koo3d XYZ, out koo3d LatLon)
		{
			// durch 'out' werden XYZ, der von Parameter übergeben wurde, in 'LatLon' intialisiert (alten Wert überschreiben)
			LatLon = new koo3d("", double.NaN, double.NaN, double.NaN);
			try {
				// Umrechnung von geozentrischen XYZ (erdmittelpunktbezogen) in latlon (erdoberflächenbezogen) ellipsoidein Werte H ist Höhe über Ellipsoid
				// !!!Kann bei extremen Höhen zu numerischen Ungenauigkeiten führen

				// iterative Berechnung des Breitengrades
				double R;
				double H;
				double e;
				double rho;
				double rh;
				double nu;
				double ch;
				double dhhrR;
				double nch;
				double ndhhrR;
				double trans;

				double EPSILON = 1E-12;
				double EPS = Math.Pow(EPSILON, 2);
				double ITMAX = 30;

				// R is the distance from the Z axis; H is the distance from the ellipsoid centre.
				R = Math.Sqrt(Math.Pow(XYZ.N_B_H_X, 2) + Math.Pow(XYZ.E_L_R_Y, 2));
				H = Math.Sqrt(Math.Pow(XYZ.N_B_H_X, 2) + Math.Pow(XYZ.E_L_R_Y, 2) + Math.Pow(XYZ.h_Z, 2));

				// On the Z axis longitude is undefined and set to 0. At the centre itself the
				// result is latitude PI_Halbe and height −b without iterating. Points on the axis
				// away from the centre still go through the loop.
				if ((R / geoZent_a) < EPSILON) {
					LatLon.E_L_R_Y = 0;
					if ((H / geoZent_a) < EPSILON) {
						LatLon.N_B_H_X = par.PI_Halbe;
						LatLon.h_Z = -geoZent_b;
						return true;
					}
				} else {
					LatLon.E_L_R_Y = Math.Atan2(XYZ.E_L_R_Y, XYZ.N_B_H_X);
				}
				e = XYZ.h_Z / H;
				rho = R / H;
				// Starting estimates: dhhrR approximates cos φ and ch approximates sin φ, derived
				// from the spherical ratios rho and e with an e2 correction.
				rh = 1 / Math.Sqrt(1 - (geoZent_e2 * (2 - geoZent_e2) * rho * rho));
				dhhrR = rho * (1 - geoZent_e2) * rh;
				ch = e * rh;
				long i = 0;
				do {
					i += 1;
					nu = geoZent_a / Math.Sqrt(1 - (geoZent_e2 * ch * ch));
					// Height formula h = R·cos φ + Z·sin φ − a·sqrt(1 − e2·sin²φ), written with
					// nu·(1 − e2·sin²φ) for the last term.
					LatLon.h_Z = (R * dhhrR) + (XYZ.h_Z * ch) - (nu * (1 - geoZent_e2 * ch * ch));
					double m = geoZent_e2 * nu / (nu + LatLon.h_Z);
					rh = 1 / Math.Sqrt(1 - (m * (2 - m) * rho * rho));
					// Richtungskosinus zum nächsten Punkt
					nch = rho * rh * (1 - m);
					ndhhrR = e * rh;
					// trans = sin φ_new·cos φ_old − cos φ_new·sin φ_old, which is the sine of the
					// latitude change between passes. Its square drives the stop condition.
					trans = ndhhrR * dhhrR - nch * ch;
					// Fortschreibung
					dhhrR = nch;
					ch = ndhhrR;
					// Abbruchbedingung
				} while (((trans * trans) > EPS) & (i < ITMAX));

				// Ermittlung des Breitengrades
				LatLon.N_B_H_X = Math.Atan(ndhhrR / Math.Abs(nch));
				return true;
			} catch {
				LatLon = new koo3d("", double.NaN, double.NaN, double.NaN);
				return false;
			}
		}
	}
	//  GK gauss-krüger
	public class GK
	{
		/// <summary>
		/// When set through the constructor, each conversion moves the strip one step toward the
		/// side of the recommended central meridian on which the point lies.
		/// </summary>
		private bool GK_Override = false;

		/// <summary>
		/// Overwritten by every conversion call on the instance. vonLatLon stores radians here,
		/// while nachLatLon stores degrees and converts them when building the projection.
		/// </summary>
		private double Central_Meridian = 0;
		/// <summary>
		/// Accepts longitude in ±PI and shifts negative values into 0..2·PI before choosing a 6° or
		/// 3° strip. It projects with a transverse Mercator using false easting 500000 and scale 1.
		/// The two projected values are written straight into rh, and height is copied unchanged.
		/// </summary>
		public bool vonLatLon(int Ellipsoid, koo3d LatLon, out koo3d rh, bool GK6)
		{
			rh = new koo3d("", double.NaN, double.NaN, double.NaN);
			try {
				// test für Bereich
				if ((LatLon.E_L_R_Y < -par.PI | LatLon.E_L_R_Y > par.PI)) {
					throw new Exception();
				} else if ((LatLon.E_L_R_Y < 0)) {
					LatLon.E_L_R_Y = LatLon.E_L_R_Y + par.Zwei_PI;
				}
				int Streifen;

				// Gauß-Krüger 6er
				if (GK6) {
					// 6° strips: a longitude of 13.4° gives (int)(13.4/6 + 1) = 3, with central
					// meridian 3·6 − 3 = 15°. A strip number above 60 wraps to 1.
					Streifen = (int)(LatLon.E_L_R_Y * par.von_rad[0] / 6 + 1);
					if (Streifen > 60) {
						Streifen = 1;
					}
					Central_Meridian = ((Streifen * 6) - 3) * par.nach_rad[0];
					//Gauß-Krüger 3er
				} else {
					// 3° strips are centred on multiples of 3°. For 13.4°, (13.4 + 1.5)/3 = 4.97
					// becomes strip 4 with meridian 12°. Longitudes below 1.5° give strip 0, which
					// is renamed 120 so that 120·3 % 360 yields meridian 0.
					Streifen = (int)((LatLon.E_L_R_Y*par.von_rad[0] + 1.5) / 3);
					if (Streifen == 0) {
						Streifen = 120;
					}
					Central_Meridian = Streifen * 3 % 360 * par.nach_rad[0];
				}

				// Streifen ist nur "Emüfehlung", solange es überschnittene Streifen gibt
				// kann der Nutzer überschreiben
				if (GK_Override) {
					if ((LatLon.E_L_R_Y - Central_Meridian < 0)) {
						Streifen -= 1;
					} else {
						Streifen += 1;
					}
				}

				// nochmals neu setzen, wenn Testwert geändert wurde
				if (GK6) {
					// The meridian is recomputed here because the override may have changed
					// Streifen.
					Central_Meridian = ((Streifen * 6) - 3) * par.nach_rad[0];
				} else {
					Central_Meridian = Streifen * 3 * par.nach_rad[0];
				}

				//transversal Mercator
				transMerc tm = new transMerc(Ellipsoid, 0, Central_Meridian, 500000, 0, 1);
				if (!tm.vonLatLon(LatLon.N_B_H_X, LatLon.E_L_R_Y, out rh.E_L_R_Y, out rh.N_B_H_X)) {
					throw new Exception();
				}

				// Zone carries the strip number as text. nachLatLon parses it back to rebuild the
				// same central meridian.
				rh.Zone = Streifen.ToString();
				rh.h_Z = LatLon.h_Z;
				return true;
			} catch {
				rh = new koo3d("", double.NaN, double.NaN, double.NaN);
				return false;
			}
		}

		/// <summary>
		/// Rebuilds the central meridian from rh.Zone and inverts the transverse Mercator. A Zone
		/// that is null or not an integer makes int.Parse throw, which yields false with NaN
		/// output.
		/// </summary>
		public bool nachLatLon(int Ellipsoid, koo3d rh, out koo3d LatLon, bool GK6)
		{
			// durch 'out' werden rh, der von Parameter übergeben wurde, in 'LatLon' intialisiert (alten Wert überschreiben)
			LatLon = new koo3d("", double.NaN, double.NaN, double.NaN);
			try {
				if (GK6) {
					// Zone "3" gives 3·6 − 3 = 15°, converted to radians on the next call.
					Central_Meridian = int.Parse(rh.Zone) * 6 - 3;
				} else {
					Central_Meridian = int.Parse(rh.Zone) * 3 % 360;
				}

				//transversal Mercator
				transMerc tm = new transMerc(Ellipsoid, 0, Central_Meridian * par.nach_rad[0], 500000, 0, 1);
				if (!tm.nachLatLon(rh.E_L_R_Y, rh.N_B_H_X, out LatLon.N_B_H_X, out LatLon.E_L_R_Y)) {
					throw new Exception();
				}

				LatLon.h_Z = rh.h_Z;
				return true;
			} catch {
				LatLon = new koo3d("", double.NaN, double.NaN, double.NaN);
				return false;
			}
		}

		public GK()
		{
		}
		public GK(bool Override)
		{
			GK_Override = Override;
		}
	}
	/// <summary>
	/// Shared angle constants, rounding helpers and parallel lookup tables for datums and
	/// ellipsoids.
	/// </summary>
	public class par
	{
		public const double PI = Math.PI;
		public const double PI_Halbe = Math.PI / 2;
		public const double Zwei_PI = Math.PI * 2;

		// Funktion zum runden auf die nächsten Ganzzahl
		public static int Round(double input)
		{
			// Rounds half up via Floor(x + 0.5): 2.5 becomes 3 and −2.5 becomes −2, unlike
			// Math.Round's default banker's rounding.
			return (int)Math.Floor(input + 0.5);
		}
		// Funktion zum runden auf x Nachkommastellen
		public static double Round(double input, int NachKomma)
		{
			// rundet auf x Stellen nach Komma
			return Math.Floor(input * Math.Pow(10, NachKomma) + 0.5) / Math.Pow(10, NachKomma);
		}
		// umrechnungsfaktoren nach Bogenmaß
		// array [0] ist für Grad, [1] für Gon, [2] für Strich (6400) und [3] für Bogenmaß
		public static double[] nach_rad = {
			0.017453292519943295d,
			0.015707963267948967d,
			0.0009817477042468104d,
			1d
		};
		// umrechnungsfaktoren von Bogenmaß (selbe Struktur wie bei nach_rad)
		public static double[] von_rad = {
			57.29577951308232d,
			63.66197723675813d,
			1018.5916357881301d,
			1d
		};
		// Datansatzinformationen von empfängerabhängigen Koordinatensystem in ETRS98 (erstes Element entspricht dem ETRS98)
		// Global Parameters Datum_Information
		public class Datum
		{
			/// <summary>
			/// All Datum arrays hold 13 entries and are parallel, indexed by the same datum number.
			/// Each Ellipsoid entry is an index into the par.Ellipsoid arrays.
			/// </summary>
			public static readonly string[] Bezeichnung = {
				"ETRS89(WGS84)",
				"DHDN(D gesamt)",
				"DHDN(D west)",
				"DHDN(D west)",
				"DHDN(D west)",
				"RD83(Sachsen)",
				"PD83(Thueringen)",
				"42/83(D ost)",
				"ED50(Mitteleuropa)",
				"AT_MGI",
				"CH1903",
				"CH1903+",
				"CZ_S-JTSK"
			};
			public static readonly double[] dx = {
				0,
				598.1,
				590.5,
				584.8,
				597.1,
				612.4,
				599.4,
				24.9,
				-87.0,
				577.3,
				674.4,
				674.374,
				570.8
			};
			public static readonly double[] dy = {
				0,
				73.7,
				69.5,
				67.0,
				71.4,
				77.0,
				72.4,
				-126.4,
				-96.0,
				90.1,
				15.1,
				15.056,
				85.7
			};
			public static readonly double[] dz = {
				0,
				418.2,
				411.6,
				400.3,
				412.1,
				440.2,
				419.2,
				-93.2,
				-120.0,
				463.9,
				405.3,
				405.346,
				462.8
			};
			public static readonly double[] rx = {
				0,
				9.79323635841263E-07,
				-3.85911690163191E-06,
				5.09054365165013E-07,
				4.33423430911925E-06,
				-2.61799387799149E-07,
				-3.05432619099008E-07,
				-3.05432619099008E-07,
				0,
				0.0000249048787985969,
				0,
				0,
				0.0000242309877818546
			};
			public static readonly double[] ry = {
				0,
				2.18166156499291E-07,
				-2.52103114176959E-07,
				6.30257785442397E-08,
				3.29673303154484E-07,
				2.76343798232436E-07,
				-1.06659009844098E-07,
				-1.19748979234055E-06,
				0,
				0.00000714615365955456,
				0,
				0,
				0.00000769399311920834
			};
			public static readonly double[] rz = {
				0,
				-1.19021758712391E-05,
				-1.74581406567544E-05,
				-1.15288693367848E-05,
				-7.57763783574205E-06,
				-1.35602386606337E-05,
				-1.32014765366127E-05,
				-1.9877360925491E-07,
				0,
				0.0000256805806883721,
				0,
				0,
				0.0000255060477631727
			};
			public static readonly double[] m = {
				0,
				6.7E-06,
				8.3E-06,
				0.00001029,
				7.58E-06,
				2.55E-06,
				6.46E-06,
				1.01E-06,
				0,
				2.42E-06,
				0,
				0,
				3.56E-06
			};
			/// <summary>
			/// Values are 0 to 3, matching the four par.Ellipsoid entries.
			/// </summary>
			public static readonly int[] Ellipsoid = {
				0,
				1,
				1,
				1,
				1,
				1,
				1,
				2,
				3,
				1,
				1,
				1,
				1
			};
		}
		// groesse vom Bezugsellipoiden
		// Global Parameters: Ellipsoid_Information
		public class Ellipsoid
		{
			public static readonly string[] Bezeichnung = {
				"GRS1980(WGS84)",
				"Bessel1841",
				"Krassowsky1940",
				"International1924"
			};
			/// <summary>
			/// Parallel arrays indexed 0 to 3 in the order of Bezeichnung. geoZent reads a, b and
			/// e2 from them.
			/// </summary>
			public static readonly double[] a = {
				6378137,
				6377397.155,
				6378245,
				6378388
			};
			public static readonly double[] b = {
				6356752.31414,
				6356078.96282175,
				6356863.01877305,
				6356911.94612795
			};
			public static readonly double[] f = {
				0.00335281068123811,
				0.0033427731816161,
				0.00335232986925914,
				0.00336700336700337
			};
			/// <summary>
			/// e2 serves as the first eccentricity squared in the geoZent formulas, where it sets
			/// the prime-vertical radius and the polar scaling.
			/// </summary>
			public static readonly double[] e2 = {
				0.006694380023012,
				0.00667437223068847,
				0.00669342162296594,
				0.00672267002233332
			};
			public static readonly double[] ep2 = {
				0.00673949677559167,
				0.00671921879804607,
				0.00673852541468349,
				0.00676817019722425
			};
			public static readonly double[] ap = {
				6367449.14577087,
				6366742.52023582,
				6367558.49687498,
				6367654.50005758
			};
			public static readonly double[] bp = {
				16038.5087418607,
				15988.6385318740,
				16036.4802694140,
				16107.0346784996
			};
			public static readonly double[] cp = {
				16.8326134288696,
				16.7299538984264,
				16.8280668847816,
				16.9762109536939
			};
			public static readonly double[] dp = {
				0.0219844044590121,
				0.0217848008927771,
				0.0219753092723319,
				0.0222659651391406
			};
			public static readonly double[] ep = {
				0.0000311483716692998d,
				0.0000307730071226879d,
				0.0000311131012766326d,
				0.0000316810645773575d
			};
		}
	}
}
