using System.Text;

namespace Lorrenix.Domain.Customers;

/// <summary>
/// Calcola il codice fiscale italiano secondo l'algoritmo ufficiale dell'Agenzia delle Entrate.
/// </summary>
public static class ItalianFiscalCodeCalculator
{
    // Codici mesi (A=Gen, B=Feb, C=Mar, D=Apr, E=Mag, H=Giu, L=Lug, M=Ago, P=Set, R=Ott, S=Nov, T=Dic)
    private static readonly char[] MonthCodes = ['A', 'B', 'C', 'D', 'E', 'H', 'L', 'M', 'P', 'R', 'S', 'T'];

    /// <summary>
    /// Calcola il codice fiscale a 16 caratteri.
    /// </summary>
    /// <param name="lastName">Cognome</param>
    /// <param name="firstName">Nome</param>
    /// <param name="gender">Genere</param>
    /// <param name="dateOfBirth">Data di nascita</param>
    /// <param name="belfioreCode">Codice catastale del comune di nascita (4 caratteri)</param>
    /// <returns>Codice fiscale a 16 caratteri maiuscoli</returns>
    public static string Calculate(
        string lastName,
        string firstName,
        Gender gender,
        DateOnly dateOfBirth,
        string belfioreCode)
    {
        // Both name parts go through Normalize, so accents, apostrophes and spaces never reach the
        // code.
        var surnameCode  = ExtractSurnameCode(lastName);
        var firstNameCode = ExtractFirstNameCode(firstName);

        // D4 pads before slicing, so year 1985 gives "85" and year 5 gives "05".
        var year  = dateOfBirth.Year.ToString("D4")[2..]; // ultime 2 cifre dell'anno
        // Month is 1..12, so the index 0..11 always hits the table; March maps to 'C'.
        var month = MonthCodes[dateOfBirth.Month - 1];
        // Women get the day plus 40, so the 15th becomes "55", while a man born on the 3rd gets
        // "03".
        var day   = gender == Gender.Male
            ? dateOfBirth.Day.ToString("D2")
            : (dateOfBirth.Day + 40).ToString("D2");

        // Exactly 15 characters (3+3+2+1+2+4) only when belfioreCode has 4. CalculateCheckChar
        // reads 15 indices and throws on a shorter string. A null code throws here.
        var partial = $"{surnameCode}{firstNameCode}{year}{month}{day}{belfioreCode.ToUpperInvariant()}";
        var checkChar = CalculateCheckChar(partial);

        return partial + checkChar;
    }

    /// <summary>
    /// Estrae il codice cognome: le prime 3 consonanti; se non bastano, aggiunge vocali; se non bastano ancora, aggiunge X.
    /// </summary>
    private static string ExtractSurnameCode(string surname)
    {
        // Consonants are taken first in name order, then vowels, then X padding: "Rossi" gives
        // RSS, "Fo" gives FOX.
        var normalized = Normalize(surname);
        var code = new char[3];
        var index = 0;

        foreach (var c in normalized)
        {
            if (IsConsonant(c) && index < 3)
                code[index++] = c;
        }

        foreach (var c in normalized)
        {
            if (IsVowel(c) && index < 3)
                code[index++] = c;
        }

        while (index < 3)
            code[index++] = 'X';

        return new string(code);
    }

    /// <summary>
    /// Estrae il codice nome:
    /// - Se ≥ 4 consonanti: 1ª + 3ª + 4ª (indici 0, 2, 3)
    /// - Altrimenti: tutte le consonanti seguite da vocali fino ad avere 3 caratteri
    /// </summary>
    private static string ExtractFirstNameCode(string firstName)
    {
        var normalized = Normalize(firstName);
        var consonants = normalized.Where(IsConsonant).ToArray();
        var vowels     = normalized.Where(IsVowel).ToArray();

        // With four or more consonants the second is skipped: "Gianfranco" has G,N,F,R,N,C and
        // gives GFR. "Mario" takes M,R and then A, giving MRA.
        if (consonants.Length >= 4)
        {
            return new string([consonants[0], consonants[2], consonants[3]]);
        }

        var code  = new char[3];
        var index = 0;

        foreach (var c in consonants)
        {
            if (index < 3) code[index++] = c;
        }

        foreach (var v in vowels)
        {
            if (index < 3) code[index++] = v;
        }

        while (index < 3)
            code[index++] = 'X';

        return new string(code);
    }

    private static string Normalize(string s)
    {
        // FormD splits an accented letter into its base letter plus a combining mark. The mark
        // falls outside A-Z and is dropped, so "D'Àrco" becomes DARCO.
        var upper = s.ToUpperInvariant().Normalize(NormalizationForm.FormD);
        var sb = new StringBuilder(upper.Length);
        foreach (var c in upper)
        {
            if (c is >= 'A' and <= 'Z')
                sb.Append(c);
        }
        return sb.ToString();
    }

    private static bool IsVowel(char c) => c is 'A' or 'E' or 'I' or 'O' or 'U';

    /// <summary>
    /// Meant for normalized input: any A-Z letter other than AEIOU counts, including J, K, W, X and
    /// Y.
    /// </summary>
    private static bool IsConsonant(char c) => c is >= 'A' and <= 'Z' && !IsVowel(c);

    /// <summary>
    /// Calcola il carattere di controllo (carattere 16) secondo l'algoritmo ufficiale AdE.
    /// Posizioni dispari (1-based: 1,3,5,...) usano la tabella dispari; posizioni pari usano il valore.
    /// </summary>
    private static char CalculateCheckChar(string partial15)
    {
        var sum = 0;

        for (var i = 0; i < 15; i++)
        {
            var c = partial15[i];
            // Index 0 is position 1 in 1-based counting, which is odd, so even i uses OddWeight.
            sum += i % 2 == 0 ? OddWeight(c) : EvenWeight(c);
        }

        // The remainder 0..25 maps straight to A..Z; a sum of 27 gives 1, i.e. 'B'.
        var remainder = sum % 26;
        return (char)('A' + remainder);
    }

#pragma warning disable CA1303
    private static int OddWeight(char c) => c switch
    {
        '0' or 'A' => 1,
        '1' or 'B' => 0,
        '2' or 'C' => 5,
        '3' or 'D' => 7,
        '4' or 'E' => 9,
        '5' or 'F' => 13,
        '6' or 'G' => 15,
        '7' or 'H' => 17,
        '8' or 'I' => 19,
        '9' or 'J' => 21,
        'K' => 2,
        'L' => 4,
        'M' => 18,
        'N' => 20,
        'O' => 11,
        'P' => 3,
        'Q' => 6,
        'R' => 8,
        'S' => 12,
        'T' => 14,
        'U' => 16,
        'V' => 10,
        'W' => 22,
        'X' => 25,
        'Y' => 24,
        'Z' => 23,
        _   => 0
    };
#pragma warning restore CA1303

    /// <summary>
    /// Digits weigh their value and letters their offset from A, so '7' and 'H' both give 7.
    /// </summary>
    private static int EvenWeight(char c) =>
        char.IsDigit(c) ? c - '0' : c - 'A';
}
