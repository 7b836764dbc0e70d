// The start: does the part of the web page that calls the procedure, and no more. It writes to standard
// output a page that loads Highcharts from node_modules and holds the HTML that the procedure returns.
using GeneXus.Programs;

System.Console.WriteLine( "<!DOCTYPE html><html><head><meta charset=\"utf-8\"><script src=\"node_modules/highcharts/highcharts.js\"></script></head><body>" + new aprc_retornar_graf02( ).executeUdp( ) + "</body></html>" );
